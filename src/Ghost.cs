/*
 * Patrols an enemy back and forth between two transforms, turning its sprite to face the way it
 * moves. It dies on touching a "BothObstacle" collider or when the scene's Stage raises happiness,
 * and it unsubscribes before destroying itself.
 */
using UnityEngine;

public class Ghost : MonoBehaviour
{
    private Stage stage;
    private Vector3 target;
    private bool facingRight;
    private SpriteRenderer spriteRenderer;
    [SerializeField] private float movementSpeed;
    [SerializeField] private Transform sourcePosition;
    [SerializeField] private Transform finishPosition;
    [SerializeField] private GameObject deadEffect;

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void Start()
    {
        facingRight = true;
        target = sourcePosition.position;
        stage = FindObjectOfType<Stage>();
        stage.happiness += Dead;
    }

    private void Update()
    {
        // MoveTowards returns the target exactly once it is within one step, so the equality check
        // reliably detects arrival and swaps ends.
        transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * movementSpeed);
        if (transform.position == target)
        {
            target = target == sourcePosition.position ? finishPosition.position : sourcePosition.position;
        }
        if ((target.x > transform.position.x && !facingRight) ||
            (target.x < transform.position.x && facingRight))
        {
            Flip();
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "BothObstacle")
        {
            Dead();
        }
    }

    private void Dead()
    {
        // Unsubscribing first keeps the Stage event from calling Dead on a destroyed ghost.
        stage.happiness -= Dead;
        Instantiate(deadEffect, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    private void Flip()
    {
        facingRight = !facingRight;
        // Turns the sprite child 180 degrees about Y instead of scaling it.
        spriteRenderer.transform.localEulerAngles += Vector3.up * 180;
    }
}
