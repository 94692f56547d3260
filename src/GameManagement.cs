/*
 * Runs one level scene. At Start it finds the two players, floors and obstacle groups by tag. It
 * routes input to whichever character has focus and swaps focus by fading one side's tiles and
 * sprites. Victory, defeat, revive, skip, guide, rating and remove-ads flows all pass through
 * here, sharing the level index, heart count and the coroutines running on this object. Progress
 * is stored through DataManagement before the next scene loads, each exit path logs analytics, and
 * win and loss counters pace interstitial ads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class GameManagement : MonoBehaviour
{
    [SerializeField] private Character character;
    [SerializeField] private GameObject controller;
    [Header("Scene")]
    [SerializeField] private float delayToHideLabel;
    [SerializeField] private float delayToNextLevel;
    [SerializeField] private float delayToReplayLevel;
    [Header("Environment")]
    [SerializeField, Range(0, 1)] private float enableAlpha;
    [SerializeField, Range(0, 1)] private float disableAlpha;
    [SerializeField] private GameObject fireBoyFlag;
    [SerializeField] private GameObject waterGirlFlag;
    [Header("UI")]
    [SerializeField] private Sprite soundOn;
    [SerializeField] private Sprite soundOff;
    [SerializeField] private Image soundIcon;
    [SerializeField] private Text levelText;
    [SerializeField] private Text skipCountDownText;
    [SerializeField] private Text removeAdsCountDownText;
    [SerializeField] private Text guideText;
    [SerializeField] private Text reviveCountDownText;
    [SerializeField] private Text feedbackCountDownText;
    [SerializeField] private GameObject blackOverlay;
    [SerializeField] private GameObject skipButton;
    [SerializeField] private GameObject guideButton;
    [SerializeField] private GameObject reviveButton;
    [SerializeField] private GameObject feedbackButton;
    [SerializeField] private Animator levelLabelAnimator;
    [SerializeField] private Animator controllerAniamtor;
    [SerializeField] private GameObject help;
    [SerializeField] private GameObject ratingPanel;
    [SerializeField] private GameObject removeAdsPanel;
    [SerializeField] private Color ratingStarColor;
    [SerializeField] private Image[] star;
    [Header("Sound Effect")]
    [SerializeField] private AudioClip defeatSFX;
    [SerializeField] private AudioClip victorySFX;
    /// <summary>
    /// Time.time when the level label appeared. Logged durations are Time.time minus this, so
    /// before ShowLevelLabel runs they count from application start.
    /// </summary>
    private float timePlay;
    private int deadCount;
    /// <summary>
    /// Copy of the stored skip counter taken before each bump, so comparisons see the value from
    /// before this defeat.
    /// </summary>
    private int skipCount;
    /// <summary>
    /// Hearts picked up in this attempt, raised only through HeartCount. When userCondition is set,
    /// winning needs at least two.
    /// </summary>
    private int heartCount;
    private int reviveCount;
    private int currentLevel;
    /// <summary>
    /// Copied from the scene's Stage at Start. It stays false when no Stage exists, which removes
    /// the heart requirement and sends "0" as the analytics heart value.
    /// </summary>
    private bool userCondition;
    private bool victory;
    /// <summary>
    /// Blocks repeated GameOver calls until Revive clears it.
    /// </summary>
    private bool gameOver;
    private GameObject fireBackground;
    private GameObject waterBackground;
    private PlayerController fireBoyController;
    private PlayerController waterGirlController;
    /// <summary>
    /// Vector3.zero means no save point yet, so a save point recorded exactly at the world origin
    /// is treated as none.
    /// </summary>
    private Vector3 fireBoySavePoint;
    private Vector3 waterGirlSavePoint;
    private Tilemap fireBoyTilemap;
    private Tilemap waterGirlTilemap;
    private TilemapRenderer fireBoyTilemapRenderer;
    private TilemapRenderer waterGirlTilemapRenderer;
    private SpriteRenderer[] fireBoySpriteRenderer;
    private SpriteRenderer[] waterGirlSpriteRenderer;
    /// <summary>
    /// Built once in Start so the ad reward calls receive these same instances as their success and
    /// failure callbacks.
    /// </summary>
    private Action failed;
    private Action skipEvent;
    private Action reviveEvent;
    /// <summary>
    /// Flag of the latest save point; earlier flags are only deactivated.
    /// </summary>
    private GameObject flagSavePoints;
    /// <summary>
    /// Kept so the guide button can stop this one countdown without touching other coroutines.
    /// </summary>
    private Coroutine guideCountdown;
    public Character GET_currentCharaterFocus { get => character; }
    public int GET_currentLevel { get => currentLevel; } 
    public static GameManagement instance = null;
    /// <summary>
    /// Write-only and additive: assigning 1, as Heart does, raises the count by one instead of
    /// setting it.
    /// </summary>
    public int HeartCount { set => heartCount += value; }

    private void Awake()
    {
        // The last instance to wake is the one published; OnDestroy clears it so a scene change
        // leaves no stale reference.
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void Start()
    {
        // Needs DataManagement and AudioManagement instances already set, and every tag queried
        // below must exist in the scene, or the GetComponent call on the null lookup result fails.
        currentLevel = DataManagement.instance.CurrentLevel;
        Stage stage = FindObjectOfType<Stage>();
        if (stage)
        {
            userCondition = stage.Condition;
        }
        fireBackground = GameObject.FindGameObjectWithTag("FireBoyBackground");
        waterBackground = GameObject.FindGameObjectWithTag("WaterGirlBackground");
        fireBoyTilemap = GameObject.FindGameObjectWithTag("FireFloor").GetComponent<Tilemap>();
        waterGirlTilemap = GameObject.FindGameObjectWithTag("WaterFloor").GetComponent<Tilemap>();
        fireBoyTilemapRenderer = GameObject.FindGameObjectWithTag("FireFloor").GetComponent<TilemapRenderer>();
        waterGirlTilemapRenderer = GameObject.FindGameObjectWithTag("WaterFloor").GetComponent<TilemapRenderer>();
        fireBoyController = GameObject.FindGameObjectWithTag("FireBoy").GetComponent<PlayerController>();
        waterGirlController = GameObject.FindGameObjectWithTag("WaterGirl").GetComponent<PlayerController>();
        // Renderers are captured once here. Obstacles destroyed later stay in the arrays as
        // null-comparing entries, which ChangeEnvironment skips.
        fireBoySpriteRenderer = GameObject.FindGameObjectWithTag("FireObstacleParent").GetComponentsInChildren<SpriteRenderer>();
        waterGirlSpriteRenderer = GameObject.FindGameObjectWithTag("WaterObstacleParent").GetComponentsInChildren<SpriteRenderer>();
        bool isMute = AudioManagement.instance.Mute;
        soundIcon.sprite = isMute ? soundOff : soundOn;
        failed = Failed;
        skipEvent = SkipLevel;
        reviveEvent = Revival;

        // With a help panel, the panel appears after one second through a name-based Invoke, and
        // the level label and play timer wait until CancelHelp.
        if (help != null)
        {
            Invoke("ShowHelp", 1.0f);
        }
        else
        {
            StartCoroutine(ShowLevelLabel());
        }

        // Runs last because it needs every reference above. Because it toggles, a serialized
        // character of FireBoy starts the level focused on WaterGirl.
        SwapController();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GoogleAnalyticsV4.instance.LogEvent("Game Balance_Stage", (currentLevel + 1).ToString(), "Exit", 0);
            // Live_stages is 2 minus hearts held when the stage sets the condition, e.g. one heart
            // picked gives "1"; otherwise it is "0".
            Firebase.Analytics.Parameter[] endGameParameters = {
                        new Firebase.Analytics.Parameter("Name_stages", (currentLevel + 1).ToString()),
                        new Firebase.Analytics.Parameter("Status_stages", "Exit"),
                        new Firebase.Analytics.Parameter("Live_stages", userCondition == true? (2 - heartCount).ToString() : "0"),
                        new Firebase.Analytics.Parameter("Time_stages", ((int)(Time.time - timePlay)).ToString()),
                        new Firebase.Analytics.Parameter("Dead_stages", deadCount.ToString())
                    };
            Firebase.Analytics.FirebaseAnalytics.LogEvent("End_game", endGameParameters);
            // timeScale carries over into the next scene, so leaving from the paused state
            // restores normal speed before the menu loads.
            if (Time.timeScale == 0)
            {
                Time.timeScale = 1;
            }
            SceneNavigation.instance.LoadScene("Menu");
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            SwapController();
        }
    }

    /// <summary>
    /// Records the positions of both characters whichever one reached the flag, so a revive
    /// restores both; only the flag prefab depends on the argument.
    /// </summary>
    public void SavePoint(Character character)
    {
        if (flagSavePoints != null)
        {
            flagSavePoints.gameObject.SetActive(false);
        }
        fireBoySavePoint = fireBoyController.gameObject.transform.position;

        if (character == Character.FireBoy)
        {
            flagSavePoints = Instantiate(fireBoyFlag, fireBoySavePoint, Quaternion.identity);
        }
        waterGirlSavePoint = waterGirlController.gameObject.transform.position;

        if (character == Character.WaterGirl)
        {
            flagSavePoints = Instantiate(waterGirlFlag, waterGirlSavePoint, Quaternion.identity);
        }
    }

    /// <summary>
    /// Any character value other than FireBoy routes the jump to WaterGirl, and Horizontal below
    /// does the same.
    /// </summary>
    public void Jump()
    {
        if (character == Character.FireBoy)
        {
            fireBoyController.Jump();
            return;
        }
        waterGirlController.Jump();
    }

    public void Horizontal(float horizontal)
    {
        if (character == Character.FireBoy)
        {
            fireBoyController.Horizontal = horizontal;
            return;
        }
        waterGirlController.Horizontal = horizontal;
    }

    /// <summary>
    /// WaterGirl becomes FireBoy and every other value becomes WaterGirl. The focused side gets
    /// enableAlpha and the "Outside" sorting layer, the other gets disableAlpha and "Inside". Both
    /// controllers learn which one is active before CHANGE_ENVIRONMENT is posted.
    /// </summary>
    public void SwapController()
    {
        character = character == Character.WaterGirl ? Character.FireBoy : Character.WaterGirl;
        fireBackground.SetActive(character == Character.FireBoy);
        waterBackground.SetActive(character == Character.WaterGirl);
        ChangeEnvironment(fireBoyTilemap, fireBoyTilemapRenderer, fireBoySpriteRenderer, character == Character.FireBoy ? enableAlpha : disableAlpha, character == Character.FireBoy ? "Outside" : "Inside");
        ChangeEnvironment(waterGirlTilemap, waterGirlTilemapRenderer, waterGirlSpriteRenderer, character == Character.WaterGirl ? enableAlpha : disableAlpha, character == Character.WaterGirl ? "Outside" : "Inside");
        fireBoyController.SwitchController(character == Character.FireBoy);
        waterGirlController.SwitchController(character == Character.WaterGirl);
        this.PostEvent(EventID.CHANGE_ENVIRONMENT);
    }

    /// <summary>
    /// Only alpha is replaced, so each color keeps its RGB. The tilemap and every live sprite in
    /// the group end up with the same alpha and sorting layer.
    /// </summary>
    private void ChangeEnvironment(Tilemap tileMap, TilemapRenderer tileMapRenderer, SpriteRenderer[] spriteRenderer, float alpha, string sortingLayerName)
    {
        Color color = tileMap.color;
        color.a = alpha;
        tileMap.color = color;
        tileMapRenderer.sortingLayerName = sortingLayerName;
        for (int i = 0; i < spriteRenderer.Length; i++)
        {
            // A destroyed Unity object compares equal to null, so obstacles removed after Start
            // are skipped.
            if (spriteRenderer[i] == null)
            {
                continue;
            }
            Color spriteColor = spriteRenderer[i].color;
            spriteColor.a = alpha;
            spriteRenderer[i].color = spriteColor;
            spriteRenderer[i].sortingLayerName = sortingLayerName;
        }
    }

    /// <summary>
    /// Returns on a repeat call, or with fewer than two hearts when the stage requires them.
    /// Otherwise it stops input, places both characters on the given transforms, plays the dance
    /// and schedules NextLevel after delayToNextLevel.
    /// </summary>
    public void CheckWinner(Transform fireBoyPosition, Transform waterGirlPosition, ParticleSystem particleSystem)
    {
        if (victory)
        {
            return;
        }
        if (userCondition && heartCount < 2)
        {
            return;
        }
        GoogleAnalyticsV4.instance.LogEvent("Game Balance_Data", (currentLevel + 1).ToString(), "Victory_Time_Play", (long)(Time.time - timePlay));
        GoogleAnalyticsV4.instance.LogEvent("Game Balance_Stage", (currentLevel + 1).ToString(), "Victory", 0);
        victory = true;
        AudioManagement.instance.PlayOneShot(victorySFX);
        fireBoyController.SwitchController(true);
        waterGirlController.SwitchController(true);
        fireBoyController.enabled = waterGirlController.enabled = false;
        controller.SetActive(false);
        particleSystem.Play();
        // Detaching from any parent stops later parent movement from shifting the characters off
        // the given positions.
        fireBoyController.gameObject.transform.parent = null;
        waterGirlController.gameObject.transform.parent = null;
        fireBoyController.gameObject.transform.position = fireBoyPosition.position;
        waterGirlController.gameObject.transform.position = waterGirlPosition.position;
        // Child 0 of each character holds its visuals: an x scale of -1 mirrors the fire
        // character, while the water character is set back to unmirrored.
        fireBoyController.gameObject.transform.GetChild(0).transform.localScale = new Vector3(-1, 1, 1);
        waterGirlController.gameObject.transform.GetChild(0).transform.localScale = new Vector3(1, 1, 1);
        fireBoyController.gameObject.GetComponentInChildren<Animator>().Play("Dance");
        waterGirlController.gameObject.GetComponentInChildren<Animator>().Play("Dance");
        Invoke("NextLevel", delayToNextLevel);
    }

    /// <summary>
    /// Logs the win, counts it toward interstitial pacing, then advances through SkipLevel.
    /// </summary>
    public void NextLevel()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("Victory", "Level", (currentLevel + 1).ToString());
        Firebase.Analytics.Parameter[] endGameParameters = {
                        new Firebase.Analytics.Parameter("Name_stages", (currentLevel + 1).ToString()),
                        new Firebase.Analytics.Parameter("Status_stages", "Victory"),
                        new Firebase.Analytics.Parameter("Live_stages", userCondition == true? (2 - heartCount).ToString() : "0"),
                        new Firebase.Analytics.Parameter("Time_stages", ((int)(Time.time - timePlay)).ToString()),
                        new Firebase.Analytics.Parameter("Dead_stages", deadCount.ToString())
                    };
        Firebase.Analytics.FirebaseAnalytics.LogEvent("End_game", endGameParameters);
        int unlockLevel = DataManagement.instance.UnlockLevel;
        Firebase.Analytics.FirebaseAnalytics.SetUserProperty("current_level", (unlockLevel + 1).ToString());
        
        // NoAds equal to 1 turns interstitials off; otherwise wins count only from level _LevelAds
        // up. With _AdsTimeWin 3, the third counted win shows an ad if one is ready and resets
        // WinRate to 0. If none is ready, the counter keeps growing and the next win tries again.
        if (DataManagement.instance.NoAds == 1)
        {
            
        }
        else if (currentLevel >= RemoteConfigController.GetInstance()._LevelAds)
        {
            DataManagement.instance.WinRate += 1;
            if (DataManagement.instance.WinRate >= RemoteConfigController.GetInstance()._AdsTimeWin)
            {
                if (MyAdvertisement.instance.IsReadySkip())
                {
                    DataManagement.instance.WinRate = 0;
                    GoogleAnalyticsV4.instance.LogEvent("Ads Normal", "Victory", (currentLevel + 1).ToString(), 0);
                    MyAdvertisement.instance.ShowAdUnit("victory");
                }
            }
        }

        SkipLevel();
    }

    /// <summary>
    /// Advances a level and clears the per-level skip and revive counters. currentLevel is
    /// zero-based while scene names are one-based: index 3 becomes 4 and loads "Level 5". From
    /// index 54 on, Menu loads instead.
    /// </summary>
    private void SkipLevel()
    {
        DataManagement.instance.SkipCount = 0;
        DataManagement.instance.ReviveCount = 0;
        if (currentLevel + 1 <= 54)
        {
            currentLevel += 1;
            DataManagement.instance.CurrentLevel = currentLevel;
            int unlockLevel = DataManagement.instance.UnlockLevel;
            // Unlock progress only rises, so replaying an earlier level leaves it unchanged.
            if (currentLevel > unlockLevel)
            {
                DataManagement.instance.UnlockLevel = currentLevel;
            }
            SceneNavigation.instance.LoadScene("Level " + (currentLevel + 1).ToString());
        }
        else
        {
            SceneNavigation.instance.LoadScene("Menu");
        }
    }

    /// <summary>
    /// Advances the stored level without the upper bound SkipLevel applies, then loads Home.
    /// </summary>
    public void EndGameLevel()
    {
        currentLevel += 1;
        DataManagement.instance.CurrentLevel = currentLevel;
        SceneNavigation.instance.LoadScene("Home");
    }

    public void PauseGame()
    {
        // Any timeScale other than 1, including 0, becomes 1.
        Time.timeScale = Time.timeScale == 1 ? 0 : 1;
    }

    /// <summary>
    /// Only the first call per life acts, and the other character plays its cry animation.
    /// </summary>
    public void GameOver(Character character)
    {
        if (gameOver)
        {
            return;
        }
        gameOver = true;
        controller.SetActive(false);

        if (character == Character.FireBoy)
        {
            waterGirlController.gameObject.GetComponentInChildren<Animator>().Play("Cry");
        }
        if (character == Character.WaterGirl)
        {
            fireBoyController.gameObject.GetComponentInChildren<Animator>().Play("Cry");
        }

        AudioManagement.instance.PlayOneShot(defeatSFX);

        if (userCondition)
        {
            GoogleAnalyticsV4.instance.LogEvent("Game Balance_Data", (currentLevel + 1).ToString(), "GameOver_CurrentHeart", heartCount);
        }
        GoogleAnalyticsV4.instance.LogEvent("Game Balance_Data", (currentLevel + 1).ToString(), "GameOver_Timeplay", (long)(Time.time - timePlay));
        GoogleAnalyticsV4.instance.LogEvent("Game Balance_Stage", (currentLevel + 1).ToString(), "GameOver", 0);
        deadCount += 1;
        skipCount = DataManagement.instance.SkipCount;
        // Stored counter plus one, clamped to 5..10: 0 becomes 5, 7 becomes 8, 10 stays 10.
        DataManagement.instance.SkipCount = Mathf.Clamp(skipCount + 1, 5, 10);
        
        // With an ad ready, a pre-bump value of 10 on the highest unlocked level offers a rewarded
        // skip. Otherwise, with a save point, each death raises ReviveCount: once it passes
        // _ReviveTime a rewarded revive is offered and the counter resets, and below that the
        // revive is free. Without a save point the level replays after delayToReplayLevel.
        if (MyAdvertisement.instance.IsReady() || MyAdvertisement.instance.IsReadySkip())
        {
            int unlockLevel = DataManagement.instance.UnlockLevel;
            if (skipCount == 10 && unlockLevel == currentLevel)
            {
                blackOverlay.SetActive(true);
                skipButton.SetActive(true);
                StartCoroutine(SkipCountDown());
            }
            else
            {
                if (fireBoySavePoint != Vector3.zero || waterGirlSavePoint != Vector3.zero)
                {
                    reviveCount = DataManagement.instance.ReviveCount;
                    reviveCount += 1;
                    DataManagement.instance.ReviveCount = reviveCount;
                    if (reviveCount > RemoteConfigController.GetInstance()._ReviveTime)
                    {
                        DataManagement.instance.ReviveCount = 0;
                        blackOverlay.SetActive(true);
                        reviveButton.SetActive(true);
                        StartCoroutine(ReviveCountDown());
                    }
                    else
                    {
                        Revival();
                    }
                }
                else
                {
                    Invoke("ReplayLevel", delayToReplayLevel);
                }
            }
        }
        else
        {
            // With no ad ready, a revive is free whenever a save point exists.
            if (fireBoySavePoint != Vector3.zero || waterGirlSavePoint != Vector3.zero)
            {
                Revival();
            }
            else
            {
                Invoke("ReplayLevel", delayToReplayLevel);
            }
        }
    }

    /// <summary>
    /// GuideCountdown hides the offer about six seconds later unless GuideButtonClick stops it
    /// first.
    /// </summary>
    public void ActiveGuide()
    {
        blackOverlay.SetActive(true);
        guideButton.SetActive(true);
        guideCountdown = StartCoroutine(GuideCountdown());
    }

    private IEnumerator GuideCountdown()
    {
        // Counts 5 down to 0 inclusive, six ticks of one scaled second, so a pause freezes it. On
        // timeout it logs a declined guide and dismisses the guide box.
        int timer = 5;
        while (timer >= 0)
        {
            guideText.text = timer.ToString();
            timer -= 1;
            yield return new WaitForSeconds(1.0f);
        }
        GoogleAnalyticsV4.instance.LogEvent("Guide ", (currentLevel + 1).ToString(), "Skip", 0);
        blackOverlay.SetActive(false);
        guideButton.SetActive(false);
        FindObjectOfType<GuideBoxController>().Disappear();
    }

    /// <summary>
    /// Colors the first value stars, so value must not exceed the star array length. Below five the
    /// panel gives way to the feedback offer; five opens the store page after half a second. IsRate
    /// is saved either way, so ShowLevelLabel never asks again.
    /// </summary>
    public void Rating(int value)
    {
        for (int i = 0; i < value; i++)
        {
            star[i].color = ratingStarColor;
        }
        if (value < 5)
        {
            ratingPanel.SetActive(false);
            blackOverlay.SetActive(true);
            feedbackButton.SetActive(true);
            StartCoroutine(FeedbackCountDown());
        }
        else
        {
            StartCoroutine(Rate());
        }
        PlayerPrefs.SetInt("IsRate", 1);
    }

    private IEnumerator Rate()
    {
        // A realtime wait keeps running even while timeScale is 0.
        yield return new WaitForSecondsRealtime(0.5f);
        ratingPanel.SetActive(false);
        blackOverlay.SetActive(false);
        Application.OpenURL("market://details?id=com.example.puzzlegame");
    }

    private IEnumerator FeedbackCountDown()
    {
        // Shows the feedback offer for six scaled ticks; FeedbackButtonClick ends it earlier.
        int timer = 5;
        while (timer >= 0)
        {
            feedbackCountDownText.text = timer.ToString();
            timer -= 1;
            yield return new WaitForSeconds(1.0f);
        }
        blackOverlay.SetActive(false);
        feedbackButton.SetActive(false);
    }

    private IEnumerator ReviveCountDown()
    {
        int timer = 5;
        while (timer >= 0)
        {
            reviveCountDownText.text = timer.ToString();
            timer -= 1;
            yield return new WaitForSeconds(1.0f);
        }
        // Reached only when the button was not pressed: logs a declined revive and reloads the
        // level.
        GoogleAnalyticsV4.instance.LogEvent("Ads Reward", (currentLevel + 1).ToString(), "Revive", 0);
        ReplayLevel();
    }

    private IEnumerator SkipCountDown()
    {
        int timer = 5;
        while (timer >= 0)
        {
            skipCountDownText.text = timer.ToString();
            timer -= 1;
            yield return new WaitForSeconds(1.0f);
        }
        GoogleAnalyticsV4.instance.LogEvent("Ads Reward", (currentLevel + 1).ToString(), "Skip", 0);
        // After a declined skip the stored counter drops to 5, so five more bumps from defeats or
        // Again must pass before a defeat reads 10 again.
        DataManagement.instance.SkipCount = 5;
        ReplayLevel();
    }

    public void FeedbackButtonClick()
    {
        // StopAllCoroutines ends every coroutine on this object, including the feedback countdown.
        StopAllCoroutines();
        feedbackButton.SetActive(false);
        blackOverlay.SetActive(false);
        Application.OpenURL("https://docs.google.com/forms/d/FEEDBACK_FORM_ID/");
    }

    public void RevivalButtonClick()
    {
        // Stops the revive countdown so it cannot reload the level. The rewarded ad then calls
        // Revival on success, or Failed, which reloads the level.
        StopAllCoroutines();
        blackOverlay.SetActive(false);
        reviveButton.SetActive(false);
        GoogleAnalyticsV4.instance.LogEvent("Ads Reward", (currentLevel + 1).ToString(), "Revive", 1);
        MyAdvertisement.instance.ShowReward(reviveEvent, failed, "revive");
    }

    public void GuideButtonClick()
    {
        // Stops the guide countdown, so its timeout can't also fire.
        StopCoroutine(guideCountdown);
        var box = FindObjectOfType<GuideBoxController>();
        // The callback captures this box, so the guide runs after the ad. Without a ready ad no
        // guide runs, and the box is hidden in either case.
        if (MyAdvertisement.instance.IsReady())
            MyAdvertisement.instance.ShowReward(() => { box.GuideProcess(); }, null, "guide");
        box.Disappear();
        GoogleAnalyticsV4.instance.LogEvent("Guide ", (currentLevel + 1).ToString(), "Skip", 1);
        blackOverlay.SetActive(false);
        guideButton.SetActive(false);
    }

    public void SkipButtonClick()
    {
        // Stops the skip countdown. On success the ad callback calls SkipLevel; on failure Failed
        // reloads the level.
        StopAllCoroutines();
        blackOverlay.SetActive(false);
        skipButton.SetActive(false);
        GoogleAnalyticsV4.instance.LogEvent("Ads Reward", (currentLevel + 1).ToString(), "Skip", 1);
        MyAdvertisement.instance.ShowReward(skipEvent, failed, "skip");
    }

    public void Failed()
    {
        // Reloads by level scene name, and does nothing when no SceneNavigation exists.
        if (SceneNavigation.instance)
        {
            SceneNavigation.instance.LoadScene("Level " + (currentLevel + 1).ToString());
        }
    }

    public void Revival()
    {
        StartCoroutine(Revive());
    }

    public void GuideClick()
    {

    }

    private IEnumerator Revive()
    {
        // After one scaled second it clears gameOver, restores the controls and puts both
        // characters back at their save points.
        yield return new WaitForSeconds(1.0f);
        gameOver = false;
        controller.SetActive(true);
        fireBoyController.gameObject.transform.position = fireBoySavePoint;
        waterGirlController.gameObject.transform.position = waterGirlSavePoint;
        fireBoyController.Revival();
        waterGirlController.Revival();
    }

    public void Mute()
    {
        bool isMute = AudioManagement.instance.Mute;
        AudioManagement.instance.Mute = !isMute;
        // isMute holds the old state, so the sound-on icon shows exactly when muting was just
        // turned off.
        soundIcon.sprite = isMute ? soundOn : soundOff;
    }

    public void Again()
    {
        // Called from the paused state, the toggle turns timeScale 0 back to 1 before the scene
        // reloads. A restart also bumps the skip counter the same way a defeat does.
        PauseGame();
        skipCount = DataManagement.instance.SkipCount;
        DataManagement.instance.SkipCount = Mathf.Clamp(skipCount + 1, 5, 10);
        if (SceneNavigation.instance)
        {
            SceneNavigation.instance.LoadScene("Level " + (currentLevel + 1).ToString());
            return;
        }
        // Falls back to reloading the active scene when no SceneNavigation exists.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void GoMenu()
    {
        // Restores timeScale from the pause state before leaving for the menu.
        PauseGame();
        GoogleAnalyticsV4.instance.LogEvent("Game Balance_Stage", (currentLevel + 1).ToString(), "Exit", 0);
        SceneNavigation.instance.LoadScene("Menu");
    }

    public void DisappearController()
    {
        controllerAniamtor.Play("Disappear");
    }

    private void ReplayLevel()
    {
        // Logs the loss and paces interstitials like NextLevel, but with LoseRate and _AdsTime,
        // then reloads the same level.
        Firebase.Analytics.FirebaseAnalytics.LogEvent("GameOver", "Level", (currentLevel + 1).ToString());
        Firebase.Analytics.Parameter[] endGameParameters = {
                        new Firebase.Analytics.Parameter("Name_stages", (currentLevel + 1).ToString()),
                        new Firebase.Analytics.Parameter("Status_stages", "Exit"),
                        new Firebase.Analytics.Parameter("Live_stages", userCondition == true? (2 - heartCount).ToString() : "0"),
                        new Firebase.Analytics.Parameter("Time_stages", ((int)(Time.time - timePlay)).ToString()),
                        new Firebase.Analytics.Parameter("Dead_stages", deadCount.ToString())
                    };
        Firebase.Analytics.FirebaseAnalytics.LogEvent("End_game", endGameParameters);

        if (DataManagement.instance.NoAds == 1)
        {
            
        }
        else if (currentLevel >= RemoteConfigController.GetInstance()._LevelAds)
        {
            DataManagement.instance.LoseRate += 1;
            if (DataManagement.instance.LoseRate >= RemoteConfigController.GetInstance()._AdsTime)
            {
                if (MyAdvertisement.instance.IsReadySkip())
                {
                    DataManagement.instance.LoseRate = 0;
                    GoogleAnalyticsV4.instance.LogEvent("Ads Normal", "Game Over", (currentLevel + 1).ToString(), 0);
                    MyAdvertisement.instance.ShowAdUnit("gameover");
                }
            }
        }

        if (SceneNavigation.instance)
        {
            SceneNavigation.instance.LoadScene("Level " + (currentLevel + 1).ToString());
            return;
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void ShowHelp()
    {
        // Checked again because this runs through Invoke one second after Start.
        if (help != null)
        {
            blackOverlay.SetActive(true);
            help.SetActive(true);
        }
    }

    public void CancelHelp()
    {
        help.SetActive(false);
        blackOverlay.SetActive(false);
        // Dismissing help is what starts the level label and play timer in help levels.
        StartCoroutine(ShowLevelLabel());
    }

    private IEnumerator ShowLevelLabel()
    {
        // Fades the label in, then out after delayToHideLabel real seconds. On zero-based levels
        // 6, 14, 21 and 30 (scenes "Level 7", "Level 15", "Level 22", "Level 31") it asks for a
        // rating unless IsRate was saved.
        timePlay = Time.time;
        levelText.text = "Level: " + (currentLevel + 1).ToString();
        levelLabelAnimator.Play("Level Label Fade In");
        yield return new WaitForSecondsRealtime(delayToHideLabel);
        levelLabelAnimator.Play("Level Label Fade Out");
        if (currentLevel == 6 || currentLevel == 14 || currentLevel == 21 || currentLevel == 30)
        {
            if (PlayerPrefs.GetInt("IsRate", 0) == 0)
            {
                blackOverlay.SetActive(true);
                ratingPanel.SetActive(true);
            }
        }
    }

    public void ShowRemoveAdsPopup()
    {
        blackOverlay.SetActive(true);
        removeAdsPanel.SetActive(true);
        StartCoroutine(RemoveAdsCountdown(5));
    }

    private IEnumerator RemoveAdsCountdown(int seconds)
    {
        // Restarts itself each scaled second with one less. Starting from 5, the panel closes
        // after five seconds.
        seconds -= 1;
        yield return new WaitForSeconds(1.0f);
        if (seconds > 0)
        {
            StartCoroutine(RemoveAdsCountdown(seconds));
        }
        else
        {
            blackOverlay.SetActive(false);
            removeAdsPanel.SetActive(false);
        }
    }

    public void OnRemoveAdsClick()
    {
        blackOverlay.SetActive(false);
        removeAdsPanel.SetActive(false);
        // The panel closes at once. NoAds becomes 1 only when the purchase callback runs, which
        // stops interstitials in NextLevel and ReplayLevel.
        InAppPurchase.instance.BuyProduct(0, () =>
        {
            DataManagement.instance.NoAds = 1;
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("RemoveAds", "Click", 1);
    }
}
