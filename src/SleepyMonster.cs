/*
 * Runs a creature that sleeps until the stage raises its happiness event, wakes for one second,
 * then patrols back and forth horizontally between its start point and a point distanceMove away.
 * Each state's per-frame work is a handler on the OnActionState delegate: ChangeState detaches the
 * old state's handler, attaches the new one and applies that state's colliders, animation and
 * effects, and Update invokes whatever is attached. Its opacity and sorting layer follow whichever
 * character the environment-change event reports as focused, with that listener registered 0.4 s
 * after enabling. Touching a BothObstacle trigger spawns a death effect and destroys it.
 */
using UnityEngine;
using System;
using Anima2D;

public class SleepyMonster : MonoBehaviour
{
    /// <summary>
    /// The states only move forward: SLEEP on enable, WAKEUP from the happiness event, MOVE one
    /// second later, and DEAD from a BothObstacle trigger.
    /// </summary>
    private enum State
    {
        SLEEP,
        WAKEUP,
        MOVE,
        DEAD
    }

    public Animator anim;

    /// <summary>
    /// Signed horizontal offset of the patrol's far end; its sign sets the first facing direction,
    /// and OnValidate snaps it to a multiple of snapValue.
    /// </summary>
    public float distanceMove = 2f;
    public float speed = 1f;
    /// <summary>
    /// Alpha used whenever this creature's character is not the focused one.
    /// </summary>
    public float deactiveAlpha = 0.2f;
    public float snapValue = 0.5f;

    /// <summary>
    /// hurtCollider is enabled only once awake, and standCollider only while asleep.
    /// </summary>
    public Collider2D hurtCollider;
    public Collider2D standCollider;

    public ParticleSystem fx_Sleep;

    public GameObject deadEffect;

    /// <summary>
    /// When this matches the focused character, the sprites are drawn opaque on the "Outside"
    /// layer, otherwise faded on "Inside".
    /// </summary>
    public Character characterEffect;

    private Stage stage;

    public SpriteMeshInstance eyeSleep;
    public SpriteMeshInstance eyeWakeUp;

    private bool facingRight;

    private SpriteRenderer spriteRenderer;

    private SkinnedMeshRenderer combinedSkinnedRenderer;

    /// <summary>
    /// Holds the current state's handler; Update calls it every frame.
    /// </summary>
    private Action OnActionState;

    private State currentState;

    /// <summary>
    /// desStart and desMove are the two patrol ends, and desTarget is always one of them, the end
    /// currently being walked to.
    /// </summary>
    private Vector2 desTarget;
    private Vector2 desStart;
    private Vector2 desMove;

    private Action<UnityEngine.Component, object> OnChangeEnvironmentEvent;


    void Awake()
    {
        // Awake runs before OnEnable, so the subscription there can see the Stage; without one,
        // the happiness event is never hooked up and the creature stays asleep.
        stage = FindObjectOfType<Stage>();
    }

    /// <summary>
    /// Called through Invoke 0.4 s after enabling; until the first environment event arrives, the
    /// look treats FireBoy as the focused character.
    /// </summary>
    private void SpriteMeshRenderCatcherComponent()
    {
        OnChangeEnvironmentEvent = (UnityEngine.Component sender, object param) =>
        {
            ChangeEnviroment(sender);
        };
        this.RegisterListener(EventID.CHANGE_ENVIRONMENT, OnChangeEnvironmentEvent);

        combinedSkinnedRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        combinedSkinnedRenderer.sortingOrder = 1;
        combinedSkinnedRenderer.material.color = characterEffect == Character.FireBoy ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, deactiveAlpha);
        eyeSleep.color = characterEffect == Character.FireBoy ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, deactiveAlpha);
        eyeWakeUp.color = characterEffect == Character.FireBoy ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, deactiveAlpha);
        combinedSkinnedRenderer.sortingLayerName = characterEffect == Character.FireBoy ? "Outside" : "Inside";
        eyeSleep.sortingLayerName = characterEffect == Character.FireBoy ? "Outside" : "Inside";
        eyeWakeUp.sortingLayerName = characterEffect == Character.FireBoy ? "Outside" : "Inside";

    }

    void OnEnable()
    {
        if (stage)
        {
            this.stage.happiness += this.GameStateTriggerHappiness;
        }
        ChangeState(State.SLEEP);

        // The delayed call is cancelled in OnDisable, so a quick disable leaves no late
        // registration.
        Invoke("SpriteMeshRenderCatcherComponent", 0.4f);
    }

    void OnDisable()
    {
        if (stage)
        {
            this.stage.happiness -= this.GameStateTriggerHappiness;
        }
        // Detaching the current handler here keeps a later re-enable from attaching a second copy.
        UnRegistState(currentState);
        // If the object is disabled within 0.4 s of enabling, OnChangeEnvironmentEvent is still
        // null here because the delayed registration has not run yet; it is cancelled so it
        // can't register later.
        CancelInvoke("SpriteMeshRenderCatcherComponent");
        EventGameHandleExtension.UnRegistListener(EventID.CHANGE_ENVIRONMENT, OnChangeEnvironmentEvent);
    }

    void Update()
    {
        // Never null here, because OnEnable attaches the SLEEP handler before the first Update.
        OnActionState();
    }

    private void ChangeState(State newState)
    {
        // The old handler must be removed before currentState is overwritten, since UnRegistState
        // picks the handler from that value.
        UnRegistState(currentState);

        currentState = newState;

        RegistState(newState);

        switch (newState)
        {
            case State.SLEEP:
                fx_Sleep.Play();

                hurtCollider.enabled = false;
                standCollider.enabled = true;

                anim.Play("Fly");
                break;
            case State.WAKEUP:

                fx_Sleep.Stop();

                hurtCollider.enabled = true;
                standCollider.enabled = false;

                anim.Play("WakeUp");
                // After one second WakeUpFinish moves the creature into MOVE.
                Invoke("WakeUpFinish", 1f);
                break;
            case State.MOVE:
                facingRight = distanceMove > 0f;

                desStart = transform.position;
                // Example: starting at x = 3 with distanceMove = -2 gives desMove x = 1,
                // facingRight false and a mirrored scale of -1.
                desMove = new Vector2(desStart.x + distanceMove, desStart.y);
                transform.localScale = new Vector3(facingRight ? 1 : -1, transform.localScale.y, 1f);

                desTarget = desMove;
                break;
            case State.DEAD:
                // Destroying the object triggers OnDisable, which removes the stage and
                // environment subscriptions.
                Instantiate(deadEffect, transform.position, Quaternion.identity);
                Destroy(gameObject);
                break;
        }
    }

    private void OnSleep()
    {

    }

    private void OnWakeUp()
    {

    }

    private void OnMove()
    {
        // A squared distance under 0.02 means within about 0.14 units of the target end, where the
        // creature turns around.
        if (Mathf.Abs(Vector2.SqrMagnitude(desTarget - (Vector2)transform.position)) < 0.02f)
        {
            Flip();
        }
        // Moves speed units per second, left or right by facingRight, with no clamping to the
        // patrol end.
        transform.Translate(Vector2.right * Time.deltaTime * speed * (facingRight ? 1 : -1));
    }

    private void OnDead()
    {

    }


    private void Flip()
    {
        facingRight = !facingRight;
        // Exact equality works because desTarget is only ever assigned desStart or desMove, so
        // this swaps between the two ends.
        desTarget = desTarget == desStart ? desMove : desStart;
        transform.localScale = new Vector3(facingRight ? 1 : -1, transform.localScale.y, 1f);
    }

    private void WakeUpFinish()
    {
        ChangeState(State.MOVE);
    }

    private void GameStateTriggerHappiness()
    {
        ChangeState(State.WAKEUP);
    }

    /// <summary>
    /// Together with RegistState this keeps at most one state handler attached at a time.
    /// </summary>
    private void UnRegistState(State stateUnRegist)
    {
        switch (stateUnRegist)
        {
            case State.SLEEP:
                OnActionState -= OnSleep;
                break;
            case State.WAKEUP:
                OnActionState -= OnWakeUp;
                break;
            case State.MOVE:
                OnActionState -= OnMove;
                break;
            case State.DEAD:
                OnActionState -= OnDead;
                break;
        }
    }

    private void RegistState(State stateRegist)
    {
        switch (stateRegist)
        {
            case State.SLEEP:
                OnActionState += OnSleep;
                break;
            case State.WAKEUP:
                OnActionState += OnWakeUp;
                break;
            case State.MOVE:
                OnActionState += OnMove;
                break;
            case State.DEAD:
                OnActionState += OnDead;
                break;
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "BothObstacle")
        {
            ChangeState(State.DEAD);
        }

        // StandOn plays only when the touching character matches characterEffect, but StandOff
        // below plays for either character.
        if ((collider.gameObject.tag == "FireBoy" & characterEffect == Character.FireBoy) || (collider.gameObject.tag == "WaterGirl" && characterEffect == Character.WaterGirl))
        {
            anim.Play("StandOn");
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.tag == "FireBoy" || collider.gameObject.tag == "WaterGirl")
        {
            anim.Play("StandOff");
        }
    }

    private void ChangeEnviroment(UnityEngine.Component sender)
    {
        // The focused character is read from the sender's GameManagement component, so the sender
        // must carry one.
        Character character = sender.GetComponent<GameManagement>().GET_currentCharaterFocus;

        combinedSkinnedRenderer.material.color = characterEffect == character ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, deactiveAlpha);
        eyeSleep.color = characterEffect == character ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, deactiveAlpha);
        eyeWakeUp.color = characterEffect == character ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, deactiveAlpha);

        combinedSkinnedRenderer.sortingLayerName = characterEffect == character ? "Outside" : "Inside";
        eyeSleep.sortingLayerName = characterEffect == character ? "Outside" : "Inside";
        eyeWakeUp.sortingLayerName = characterEffect == character ? "Outside" : "Inside";

    }

    void OnValidate()
    {
        // Example: distanceMove 2.3 with snapValue 0.5 gives Round(4.6) = 5, so 2.5.
        distanceMove = Mathf.Round(distanceMove / snapValue) * snapValue;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Shows the patrol span in the editor from the current position.
        Gizmos.DrawLine(transform.position, new Vector3(transform.position.x + distanceMove, transform.position.y));
    }

}
