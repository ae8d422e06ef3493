/*
 * While mouse button 0 is held, moves this object to the pointer's world point under Camera.main,
 * with z set to 0.
 */
using UnityEngine;

public class HeadController : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(point.x, point.y, 0);
        }
    }
}
