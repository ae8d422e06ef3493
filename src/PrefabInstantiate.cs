/*
 * Spawns Template as a child of this object on Awake and marks the spot with a small red cube
 * gizmo in the editor.
 */
using UnityEngine;

public class PrefabInstantiate : MonoBehaviour
{
    public GameObject Template;

    private void Awake()
    {
        Instantiate(Template, transform);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.8f, 0.1f, 0.1f, 0.8f);
        Gizmos.DrawCube(transform.position, new Vector3(0.1f, 0.1f, 0.1f));
    }
}
