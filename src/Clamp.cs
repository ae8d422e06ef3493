using UnityEngine;

public class Clamp : MonoBehaviour
{
    /// <summary>
    /// Signed passes of the tail through this clamp, counted anew by Head each physics step.
    /// </summary>
    public int PierceCount;

    bool _isScored;

    private void Update()
    {
        if (PierceCount != 0 && !_isScored)
        {
            _isScored = true;
            FindObjectOfType<MainLogic>().AddScores(1, transform.position);
        }
    }
}
