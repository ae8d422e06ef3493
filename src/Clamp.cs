/*
 * Scores one point at the clamp's position, once, on the first frame PierceCount is not zero,
 * negative values included.
 */
using UnityEngine;

public class Clamp : MonoBehaviour
{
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
