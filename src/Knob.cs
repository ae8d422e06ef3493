using UnityEngine;

public class Knob : MonoBehaviour
{
    /// <summary>
    /// The largest wrap of the tail around this knob, counted anew by Head each physics step.
    /// </summary>
    public float Degrees;

    bool _isScored;

    private void Update()
    {
        if (Degrees >= 360 && !_isScored)
        {
            _isScored = true;
            FindObjectOfType<MainLogic>().AddScores(1, transform.position);
        }
    }
}
