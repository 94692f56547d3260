/*
 * At start, snaps the object onto the nearest fire, water or shared floor within 5 units below it;
 * if the downward raycast hits nothing, it stays where it is.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    int floorMask;

    void Start()
    {
        floorMask = (1 << LayerMask.NameToLayer("FireFloor")|
            (1 << LayerMask.NameToLayer("WaterFloor"))|
            (1 << LayerMask.NameToLayer("BothFloor")));

        RaycastHit2D hit = UnityEngine.Physics2D.Raycast(this.transform.position, Vector2.down, 5, floorMask);
        if (hit.collider != null)
        {
            this.transform.position = hit.point;
        }
    }
}
