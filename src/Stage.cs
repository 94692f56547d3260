/*
 * Watches a trigger for the FireBoy and WaterGirl tags and, once both are inside, hands the win
 * check to GameManagement with the two finish positions and the happiness effect. ActiveHeart
 * collects a heart per character; when both are showing they are swapped for the happiness heart
 * and the happiness action is raised, which SleepyMonster listens to. The condition flag decides
 * whether the happiness heart is already shown at start.
 */
using UnityEngine;
using System;

public class Stage : MonoBehaviour
{
    private bool fireBoyStandAtTop;
    private bool waterGirlStandAtTop;

    private Animator fireBoyAnimator;
    private Animator waterGirlAnimator;

    private PlayerController fireBoyController;
    private PlayerController waterGirlController;

    [SerializeField]
    private bool condition;
    [SerializeField]
    private Transform fireBoyPosition;
    [SerializeField]
    private Transform waterGirlPosition;

    [SerializeField]
    private GameObject fireBoyHeart;
    [SerializeField]
    private GameObject waterGirlHeart;
    [SerializeField]
    private GameObject happinessHeart;

    [SerializeField]
    private ParticleSystem happinessFX;
    public Action happiness;

    /// <summary>
    /// Read-only view of the inspector flag; when false, the happiness heart is shown from the
    /// start.
    /// </summary>
    public bool Condition
    {
        get
        {
            return condition;
        }
    }

    /// <summary>
    /// Only setting true runs a check; setting false just clears the flag.
    /// </summary>
    public bool FireBoyStandAtTop
    {
        set
        {
            fireBoyStandAtTop = value;

            if (fireBoyStandAtTop)
            {
                CheckWinner();
            }
        }
    }

    public bool WaterGirlStandAtTop
    {
        set
        {
            waterGirlStandAtTop = value;

            if (waterGirlStandAtTop)
            {
                CheckWinner();
            }
        }
    }

    void Start()
    {
        happinessHeart.SetActive(!condition);

        // Both characters are looked up by tag, so each must exist in the scene when Start runs.
        fireBoyAnimator = GameObject.FindGameObjectWithTag("FireBoy").GetComponent<Animator>();
        waterGirlAnimator = GameObject.FindGameObjectWithTag("WaterGirl").GetComponent<Animator>();
        fireBoyController = GameObject.FindGameObjectWithTag("FireBoy").GetComponent<PlayerController>();
        waterGirlController = GameObject.FindGameObjectWithTag("WaterGirl").GetComponent<PlayerController>();
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag == "FireBoy")
            FireBoyStandAtTop = false;

        if (collider.tag == "WaterGirl")
            WaterGirlStandAtTop = false;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "FireBoy")
        {
            FireBoyStandAtTop = true;
        }

        if (collider.tag == "WaterGirl")
        {
            WaterGirlStandAtTop = true;
        }
    }

    private void CheckWinner()
    {
        // Whichever character enters second triggers the call, since only then are both flags
        // true.
        if (fireBoyStandAtTop && waterGirlStandAtTop)
        {
            GameManagement.instance.CheckWinner(fireBoyPosition, waterGirlPosition, happinessFX);
        }
    }

    public void ActiveHeart(Character character)
    {
        if (character == Character.FireBoy) fireBoyHeart.SetActive(true);
        if (character == Character.WaterGirl) waterGirlHeart.SetActive(true);

        // activeInHierarchy is also false if a heart's parent is inactive, which would stop the
        // swap.
        if (fireBoyHeart.activeInHierarchy && waterGirlHeart.activeInHierarchy)
        {
            fireBoyHeart.SetActive(false);
            waterGirlHeart.SetActive(false);

            happinessHeart.SetActive(true);

            // The null check covers the case where nothing has subscribed.
            if (happiness != null)
            {
                happiness();
            }
        }
    }

}
