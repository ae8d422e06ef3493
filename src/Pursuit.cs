/*
 * Each physics step drives this rigidbody onto Target's position, its z rotation, or both, through
 * MovePosition and MoveRotation, as toggled by IsMove and IsRotate.
 */
using UnityEngine;

public class Pursuit : MonoBehaviour
{
    public GameObject Target;
    public bool IsMove;
    public bool IsRotate;

    Rigidbody2D _body;

    private void Start()
    {
        _body = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        if (IsMove)
        {
            _body.MovePosition(Target.transform.position);
        }

        if (IsRotate)
        {
            var angle = Target.transform.rotation.eulerAngles.z;
            _body.MoveRotation(angle);
        }
    }
}
