/*
 * Sends the box back to its Start position whenever it hits an object tagged DeadZone.
 */
using UnityEngine;

public class WoodenBox : MonoBehaviour
{
    Vector3 savePosition;

    void Start()
    {
        savePosition = this.transform.position;
    }

    void OnCollisionEnter2D(Collision2D collider)
    {
        if (collider.gameObject.tag == "DeadZone")
        {
            this.transform.position = savePosition;
        }
    }
}
