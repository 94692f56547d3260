/*
 * A pickup for one character: only a collider with the matching tag collects it. Collecting
 * notifies the Stage and adds one heart to GameManagement, then spawns effects and destroys the
 * pickup. Its particles show only while the sprite is fully opaque.
 */
using UnityEngine;

public class Heart : MonoBehaviour
{
    private Stage stage;
    private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject particle;
    [SerializeField] private GameObject pickUpFX;
    [SerializeField] private AudioClip pickUpSFX;
    public Character character;

    private void Awake()
    {
        stage = GameObject.FindGameObjectWithTag("Stage").GetComponent<Stage>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        Color color = spriteRenderer.color;
        // Alpha must equal exactly 1, so any fade of the sprite hides the particles.
        if (color.a != 1 && particle.activeInHierarchy)
        {
            particle.SetActive(false);
        }
        else if (color.a == 1 && !particle.activeInHierarchy)
        {
            particle.SetActive(true);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if ((collider.tag == "FireBoy" && character == Character.FireBoy) ||
            (collider.tag == "WaterGirl" && character == Character.WaterGirl))
        {
            stage.ActiveHeart(character);
            // The property adds rather than sets, so this raises the heart count by one.
            GameManagement.instance.HeartCount = 1;
            Instantiate(pickUpFX, transform.position, Quaternion.identity);
            AudioManagement.instance.PlayOneShot(pickUpSFX);
            Destroy(gameObject);
        }
    }
}
