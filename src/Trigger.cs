/*
 * Makes a one-shot 2D trigger: the first collider tagged FireBoy, WaterGirl or Pushable opens the
 * linked door, shows the active sprite and shakes the main camera.
 */
using UnityEngine;

public class Trigger : MonoBehaviour
{
    bool isActive;

    SpriteRenderer spriteRenderer;
    [SerializeField] Sprite activeSprite;

    [SerializeField] ObstacleDoor obstacleDoor;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "FireBoy" || collider.tag == "WaterGirl" || collider.tag == "Pushable")
        {
            // Later entries return here, so the door opens only once.
            if (isActive) return;
            isActive = true;

            obstacleDoor.Open();

            spriteRenderer.sprite = activeSprite;

            Camera.main.GetComponent<CameraController>().CameraShake();
        }
    }
}
