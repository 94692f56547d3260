/*
 * Plays the named animator state on enable if one is set, and EventKeyframe, which an animation
 * event can call by name, fires the inspector-configured UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class SmartAnimation : MonoBehaviour
{
    private Animator animator;

    public int selectedIndex;
    public string animationClip;

    public UnityEvent eventKeyframe;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        if (animationClip != string.Empty)
        {
            animator.Play(animationClip);
        }
    }

    void EventKeyframe()
    {
        eventKeyframe.Invoke();
    }
}
