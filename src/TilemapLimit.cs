/*
 * Draws, in the editor only, a red rectangle between the topLeft and bottomRight corner
 * transforms; it does nothing at runtime.
 */
using UnityEngine;

public class TilemapLimit : MonoBehaviour
{
    [SerializeField]
    private Transform topLeft;
    [SerializeField]
    private Transform bottomRight;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        if (topLeft != null && bottomRight != null)
        {
            // The two computed corners have z forced to 0, while the given corners keep their own
            // z.
            Gizmos.DrawLine(topLeft.position, new Vector3(bottomRight.position.x, topLeft.position.y, 0f));
            Gizmos.DrawLine(new Vector3(bottomRight.position.x, topLeft.position.y, 0f), bottomRight.position);
            Gizmos.DrawLine(bottomRight.position, new Vector3(topLeft.position.x, bottomRight.position.y, 0f));
            Gizmos.DrawLine(new Vector3(topLeft.position.x, bottomRight.position.y, 0f), topLeft.position);
        }
    }
}
