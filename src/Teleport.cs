/*
 * Moves a character entering this pad to one unit above its paired target pad and disarms that
 * target, so arriving there does not bounce the character straight back. A disarmed pad rearms
 * half a second after a character leaves it.
 */
using UnityEngine;
using System.Collections;

public class Teleport : MonoBehaviour
{
    [SerializeField]
    private Teleport target;
    [SerializeField]
    private ParticleSystem teleportParticle;

    [HideInInspector]
    public bool teleport = true;

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag == "FireBoy" || collider.tag == "WaterGirl")
        {
            if (teleport == false)
            {
                StartCoroutine(TeleportCancel());
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "FireBoy" || collider.tag == "WaterGirl")
        {
            if (teleport == true)
            {
                // A pad with no target does nothing, and does not play its particle.
                if (target == null) return;

                target.teleport = false;
                teleportParticle.Play();
                // TransformPoint applies the target's rotation and scale, so "one unit up" is in
                // its local space.
                Vector3 position = target.gameObject.transform.TransformPoint(new Vector3(0f, 1f, 0f));
                collider.gameObject.transform.position = position;
            }
        }
    }

    private IEnumerator TeleportCancel()
    {
        // The 0.5 s wait lets the character clear the pad before it can teleport again.
        yield return new WaitForSeconds(0.5f);
        teleport = true;
    }
}
