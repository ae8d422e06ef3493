/*
 * Records the latest trigger collider and touching rigidbody for Head to read each step. Each has
 * one slot, so any exit clears it even while another overlap remains.
 */
using UnityEngine;

public class Tail : MonoBehaviour
{
    public Rigidbody2D CollisionBody { get; private set; } = null;
    public Collider2D TriggerCollider { get; private set; } = null;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        TriggerCollider = collider;
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        TriggerCollider = null;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        CollisionBody = collision.rigidbody;
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        CollisionBody = null;
    }
}
