/*
 * Scores one point at the knob's position, once, on the first frame Degrees reaches 360.
 */
using UnityEngine;

public class Knob : MonoBehaviour
{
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
