using System.Linq;
using Anima2D;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>
/// The rules and branches the jobs rest on, related cases grouped.
/// </summary>
public class RuleTests
{
    internal static SleepyMonster Monster(Character effect, Vector3 at)
    {
        var go = Scenes.Make("SleepyMonster", at);
        var monster = go.AddComponent<SleepyMonster>();
        monster.anim = go.AddComponent<Animator>();
        monster.hurtCollider = Scenes.Box<BoxCollider2D>(go, 1, 1, true);
        monster.standCollider = Scenes.Box<BoxCollider2D>(go, 1, 0.2f);
        monster.fx_Sleep = go.AddComponent<ParticleSystem>();
        monster.deadEffect = Host.MakePrefab(Scenes.Make("MonsterDeath"));
        monster.eyeSleep = Scenes.Make("EyeSleep", at, go.transform).AddComponent<SpriteMeshInstance>();
        monster.eyeWakeUp = Scenes.Make("EyeWakeUp", at, go.transform).AddComponent<SpriteMeshInstance>();
        Scenes.Make("Skin", at, go.transform).AddComponent<SkinnedMeshRenderer>();
        monster.characterEffect = effect;
        return monster;
    }

    internal static GameObject Ghost(Vector3 from, Vector3 to)
    {
        var go = Scenes.Make("Ghost", from);
        Scenes.Make("GhostSprite", from, go.transform).AddComponent<SpriteRenderer>();
        var ghost = go.AddComponent<Ghost>();
        Scenes.Set(ghost, "movementSpeed", 2f);
        Scenes.Set(ghost, "sourcePosition", Scenes.Make("GhostFrom", from).transform);
        Scenes.Set(ghost, "finishPosition", Scenes.Make("GhostTo", to).transform);
        Scenes.Set(ghost, "deadEffect", Host.MakePrefab(Scenes.Make("GhostDeath")));
        return go;
    }

    [Fact]
    public void InternetGateOpensAtOnceWhenNotRequired()
    {
        Launch();
        Host.Step();
        var check = Object.FindObjectOfType<CheckInternetCollection>();
        Assert.True(check.buttonPlay.activeSelf);
        Assert.False(check.textMessage.gameObject.activeSelf);
        Assert.False(MyAdvertisement.instance.IsReady());
    }

    [Fact]
    public void HelpPanelComesFirstAndTheCameraWidensAt4To3()
    {
        var game = Level(1, () =>
        {
            Scenes.Set(Object.FindObjectOfType<GameManagement>(), "help", Scenes.Make("Help", active: false));
            Camera.main.aspect = 4f / 3;
        });
        Assert.Equal("", Text("levelText"));
        Host.Run(1.05f);
        Assert.True(Ui("help").activeSelf && Ui("blackOverlay").activeSelf);
        game.CancelHelp();
        Assert.False(Ui("help").activeSelf || Ui("blackOverlay").activeSelf);
        Assert.Equal("Level: 1", Text("levelText"));
        Assert.Equal(8.25f, Camera.main.orthographicSize);
        Assert.Equal(0.75f * 8.25f / 7, Object.FindObjectOfType<BackgroundResize>().transform.localScale.x, 4);
    }

    [Fact]
    public void RatingPanelOpensOnRatingLevelsUnlessRated()
    {
        Level(7);
        Host.Run(1.1f);
        Assert.True(Ui("ratingPanel").activeSelf);
        Level(8);
        Host.Run(1.1f);
        Assert.False(Ui("ratingPanel").activeSelf);
        Level(15, () => PlayerPrefs.SetInt("IsRate", 1));
        Host.Run(1.1f);
        Assert.False(Ui("ratingPanel").activeSelf);
    }

    [Fact]
    public void WallsStopOnlyTheOtherElementsHeroAndPushRaysMeetThePartner()
    {
        var game = Level(1);
        Put(Hero("FireBoy"), -5.3f, 0.5f);
        game.Horizontal(1);
        Host.Run(0.2f);
        Assert.Equal("Push", Played(Hero("FireBoy")));
        game.Horizontal(0);

        game.SwapController();
        var water = Hero("WaterGirl").transform;
        game.Horizontal(-1);
        Host.Run(1.5f);
        Assert.True(water.position.x < -10);
        game.Horizontal(1);
        Host.Run(5);
        Assert.InRange(water.position.x, 8.9f, 9.1f);
    }

    [Fact]
    public void HeroRidesABoxAndCarriesThePartner()
    {
        GameObject box = null;
        var game = Level(1, () =>
        {
            box = Scenes.Make("Box", new Vector3(2, 0.5f), tag: "Pushable", layer: "Pushable");
            Scenes.Box<BoxCollider2D>(box, 1, 1);
        });
        var (fire, water) = (Hero("FireBoy").transform, Hero("WaterGirl").transform);
        Put(water.gameObject, 2, 1.5f);
        for (int step = 0; step < 20; step++)
        {
            box.transform.position += new Vector3(0.05f, 0);
            Host.Step();
        }
        Assert.Equal(new Vector3(3, 1.5f), water.position);

        // In the air under the partner nothing is attached; the hero still moves and turns.
        var player = fire.GetComponent<PlayerController>();
        var turned = !Get<bool>(player, "facingRight");
        Put(fire.gameObject, -6, 5, 0);
        Put(water.gameObject, -6, 6);
        game.Horizontal(turned ? 1 : -1);
        Host.Step();
        Assert.Equal(turned, Get<bool>(player, "facingRight"));
        game.Horizontal(0);
        Put(fire.gameObject, -6, 0.5f);

        Put(water.gameObject, -6, 1.5f);
        game.Horizontal(1);
        Host.Run(0.5f);
        Assert.Equal("Support Move", Played(fire.gameObject));
        Assert.Equal(fire.position + new Vector3(0, 1), water.position);
        Assert.True(fire.position.x > -4);
        game.Jump();
        Assert.Empty(Sounds);
    }

    [Fact]
    public void FreeRevivalsUpToReviveTimeThenTheRewardedOffer()
    {
        var game = Level(1);
        MyAdvertisement.instance.InitAds();
        Checkpoint();
        for (int death = 1; death <= 2; death++)
        {
            Die();
            Host.Run(1.1f);
            Assert.Equal(new Vector3(-4, 0.5f), Hero("WaterGirl").transform.position);
            Assert.False(Ui("reviveButton").activeSelf);
        }
        Die();
        Host.Run(1.1f);
        Assert.Equal((true, true, "4"), (Ui("reviveButton").activeSelf, Ui("blackOverlay").activeSelf, Text("reviveCountDownText")));
        game.RevivalButtonClick();
        Host.Run(1.1f);
        Assert.Equal((false, true), (Ui("reviveButton").activeSelf, Ui("controller").activeSelf));
        Assert.Equal(new Vector3(-4, 0.5f), Hero("WaterGirl").transform.position);
        Assert.Same(game, GameManagement.instance);
    }

    [Fact]
    public void ReviveOfferRunsOutIntoAReplayAndWithoutAnAdFailsIntoOne()
    {
        var game = Level(1);
        MyAdvertisement.instance.InitAds();
        Checkpoint();
        DataManagement.instance.ReviveCount = 2;
        Die();
        Host.Run(5.5f);
        Assert.Equal("0", Text("reviveCountDownText"));
        game = Reloaded(game);

        Checkpoint();
        DataManagement.instance.ReviveCount = 2;
        Die();
        MyAdvertisement.instance = new MyAdvertisement();
        game.RevivalButtonClick();
        Reloaded(game);
    }

    [Fact]
    public void SkipOfferComesOnTheSeventhGameOverAndSkipsTheLevel()
    {
        var game = Level(1);
        MyAdvertisement.instance.InitAds();
        for (int gameOver = 1; gameOver <= 6; gameOver++)
        {
            Die();
            Assert.False(Ui("skipButton").activeSelf);
            game = Reloaded(game);
        }
        Assert.Equal(10, DataManagement.instance.SkipCount);
        Die();
        Assert.Equal((true, "5"), (Ui("skipButton").activeSelf, Text("skipCountDownText")));
        game.SkipButtonClick();
        Assert.True(Host.RunUntil(() => Scene == "Level 2"));
        Assert.Equal((1, 0), (DataManagement.instance.UnlockLevel, DataManagement.instance.SkipCount));
    }

    [Fact]
    public void SkipOfferRunsOutBackToFiveAndIsNotOfferedBelowTheFurthestLevel()
    {
        var game = Level(1);
        MyAdvertisement.instance.InitAds();
        DataManagement.instance.SkipCount = 10;
        Die();
        Host.Run(5.5f);
        Assert.Equal("0", Text("skipCountDownText"));
        game = Reloaded(game);
        Assert.Equal(5, DataManagement.instance.SkipCount);

        DataManagement.instance.UnlockLevel = 3;
        DataManagement.instance.SkipCount = 10;
        Die();
        Assert.False(Ui("skipButton").activeSelf);
        Reloaded(game);
    }

    [Fact]
    public void GameOverAdCounterShowsAtAdsTimeFromAdsLevel()
    {
        var game = Level(9);
        MyAdvertisement.instance.InitAds();
        foreach (var expected in new[] { 1, 2, 0 })
        {
            Die();
            game = Reloaded(game);
            Assert.Equal(expected, DataManagement.instance.LoseRate);
        }
        DataManagement.instance.CurrentLevel = 7;
        Go("Level 8");
        Host.Step();
        Die();
        Reloaded(GameManagement.instance);
        Assert.Equal(0, DataManagement.instance.LoseRate);
    }

    [Fact]
    public void WinAdCounterShowsAtAdsTimeWinFromAdsLevel()
    {
        Level(8);
        MyAdvertisement.instance.InitAds();
        foreach (var (next, expected) in new[] { (9, 0), (10, 1), (11, 2), (12, 0) })
        {
            Win();
            Assert.True(Host.RunUntil(() => Scene == "Level " + next));
            Host.Step();
            Assert.Equal(expected, DataManagement.instance.WinRate);
        }
    }

    [Fact]
    public void ConditionStageWinsOnlyWithBothHearts()
    {
        Level(1, () => Scenes.Set(Object.FindObjectOfType<Stage>(), "condition", true));
        Win();
        Assert.NotEqual("Dance", Played(Hero("FireBoy")));
        Put(Hero("FireBoy"), -6, 3);
        Put(Hero("WaterGirl"), -4, 3);
        Win();
        Assert.Equal("Dance", Played(Hero("FireBoy")));
    }

    [Fact]
    public void LastLevelGoesToTheMenu()
    {
        Level(55);
        Win();
        Assert.True(Host.RunUntil(() => Scene == "Menu"));
        Assert.Equal(54, DataManagement.instance.CurrentLevel);
    }

    [Fact]
    public void GoMenuFromThePauseMenuRunsTime()
    {
        var game = Level(1);
        game.PauseGame();
        game.GoMenu();
        Assert.Equal(1, Time.timeScale);
        Assert.True(Host.RunUntil(() => Scene == "Menu"));
    }

    [Fact]
    public void FiveStarsOpenTheStoreAndTheFeedbackOfferRunsOut()
    {
        var game = Level(1);
        game.Rating(5);
        Host.Run(0.3f);
        Assert.Empty(Host.OpenedUrls);
        Host.Run(0.3f);
        Assert.Equal("market://details?id=com.example.puzzlegame", Host.OpenedUrls.Single());
        Assert.False(Ui("feedbackButton").activeSelf);

        game.Rating(2);
        Host.Run(6.1f);
        Assert.Equal("0", Text("feedbackCountDownText"));
        Assert.False(Ui("feedbackButton").activeSelf || Ui("blackOverlay").activeSelf);
    }

    [Fact]
    public void GuideOfferRunsOutAndWithoutAnAdOpensNothing()
    {
        GuideBoxController box = null;
        Level(1, () => box = JobTests.GuideBox());
        Host.Run(2.1f);
        Host.Click(box.gameObject);
        Host.Run(6.1f);
        Assert.False(Ui("guideButton").activeSelf || box.guideBox.activeSelf);

        var game = Level(1, () => box = JobTests.GuideBox());
        Host.Run(2.1f);
        Host.Click(box.gameObject);
        game.GuideButtonClick();
        Assert.Empty(Host.OpenedUrls);
        Assert.False(box.guideBox.activeSelf);
    }

    [Fact]
    public void RemoveAdsPopupClosesItselfAndNoAdsStopsTheAdCounters()
    {
        var game = Level(9);
        game.ShowRemoveAdsPopup();
        Host.Run(4.5f);
        Assert.True(Ui("removeAdsPanel").activeSelf);
        Host.Run(0.6f);
        Assert.False(Ui("removeAdsPanel").activeSelf);
        game.OnRemoveAdsClick();
        Assert.Equal(0, DataManagement.instance.NoAds);
        InAppPurchase.instance.CompletePurchaseForTest();
        Assert.Equal(1, DataManagement.instance.NoAds);

        MyAdvertisement.instance.InitAds();
        Die();
        Reloaded(game);
        Win();
        Assert.True(Host.RunUntil(() => Scene == "Level 10"));
        Assert.Equal((0, 0), (DataManagement.instance.LoseRate, DataManagement.instance.WinRate));
    }

    [Fact]
    public void CrateTouchingTheDeadZoneIsBackAtItsStart()
    {
        GameObject crate = null;
        Level(1, () =>
        {
            crate = Scenes.Make("Crate", new Vector3(2, 3), tag: "Pushable", layer: "Pushable");
            crate.AddComponent<Rigidbody2D>();
            Scenes.Box<BoxCollider2D>(crate, 1, 1);
            crate.AddComponent<WoodenBox>();
        });
        Put(crate, 0, -6);
        Assert.Equal(new Vector3(2, 3), crate.transform.position);
    }

    [Fact]
    public void GhostPatrolsAndTurnsAtItsEnds()
    {
        GameObject ghost = null;
        Level(1, () => ghost = Ghost(new Vector3(0, 7), new Vector3(3, 7)));
        Host.Run(1);
        Assert.InRange(ghost.transform.position.x, 1.8f, 2.2f);
        Assert.Equal(0, ghost.transform.GetChild(0).localEulerAngles.y);
        Host.Run(0.75f);
        Assert.InRange(ghost.transform.position.x, 2.3f, 2.7f);
        Assert.Equal(180, ghost.transform.GetChild(0).localEulerAngles.y);
    }

    [Fact]
    public void SmartAnimationPlaysItsClipAndPassesTheKeyframe()
    {
        SmartAnimation smart = null;
        int heard = 0;
        Level(1, () =>
        {
            var go = Scenes.Make("Smart");
            go.AddComponent<Animator>();
            smart = go.AddComponent<SmartAnimation>();
            smart.animationClip = "Spin";
            smart.eventKeyframe = new UnityEngine.Events.UnityEvent();
            smart.eventKeyframe.AddListener(() => heard++);
        });
        Assert.Equal("Spin", Played(smart.gameObject));
        smart.gameObject.SendMessage("EventKeyframe");
        Assert.Equal(1, heard);
    }

    [Fact]
    public void SleepyMonsterRunsOneStateHandlerAfterReenabling()
    {
        SleepyMonster monster = null;
        Level(1, () => monster = Monster(Character.FireBoy, new Vector3(0, 9)));
        Host.Run(0.5f);
        monster.gameObject.SetActive(false);
        monster.gameObject.SetActive(true);
        Host.Run(0.5f);
        Assert.Equal(("Fly", false), (Host.LastPlayed(monster.anim), monster.hurtCollider.enabled));
        var stage = Object.FindObjectOfType<Stage>();
        stage.ActiveHeart(Character.FireBoy);
        stage.ActiveHeart(Character.WaterGirl);
        Assert.Equal(("WakeUp", true), (Host.LastPlayed(monster.anim), monster.hurtCollider.enabled));
        Host.Run(1.5f);
        Assert.InRange(monster.transform.position.x, 0.4f, 0.6f);
        Host.Run(2);
        Assert.Equal(-1, monster.transform.localScale.x);
        Assert.True(monster.transform.position.x < 1.9f);
    }

    [Fact]
    public void DesignToolRemovesItselfOutsideDebugBuilds()
    {
        DesignTool tool = null;
        Level(1, () =>
        {
            Host.DebugBuild = false;
            tool = Scenes.Make("DesignTool").AddComponent<DesignTool>();
        });
        Assert.False(tool);
    }
}
