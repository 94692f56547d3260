using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Anima2D;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Tilemaps;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of shared/JOBS.md, played from its start.
/// </summary>
public class JobTests
{
    [Fact]
    public void J1_LaunchReadsStoredSettingsSavesThemAndGoesHome()
    {
        Host.Start("Splash");
        PlayerPrefs.SetInt("ads_time", 4);
        PlayerPrefs.SetString("internet_require", "True");
        PlayerPrefs.SetInt("revive_time", 5);
        Assert.True(Host.RunUntil(() => Scene == "Home"));
        var config = RemoteConfigController.GetInstance();
        Assert.Equal((4, 3, true, false, 8, 5), (config._AdsTime, config._AdsTimeWin, config._InternetRequire, config._StartAds, config._LevelAds, config._ReviveTime));
        Assert.Equal((4, 8, 5, "True", "False"), (PlayerPrefs.GetInt("ads_time"), PlayerPrefs.GetInt("ads_level"), PlayerPrefs.GetInt("revive_time"), PlayerPrefs.GetString("internet_require"), PlayerPrefs.GetString("quit_ads")));
    }

    /// <summary>A listener on 127.0.0.1 that answers every request, set as HttpClient's proxy.</summary>
    internal static TcpListener ReachableProxy()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        stream.ReadAsync(new byte[4096]).AsTask().Wait(1000);
                        var answer = "HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"u8.ToArray();
                        stream.Write(answer);
                    }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        return listener;
    }

    [Fact]
    public void J2_InternetGateRetriesOnResumeUntilReachable()
    {
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
        closed.Stop();
        Host.Start("Splash");
        PlayerPrefs.SetString("internet_require", "True");
        Assert.True(Host.RunUntil(() => Scene == "Home"));
        Host.Step();
        var check = Object.FindObjectOfType<CheckInternetCollection>();
        Assert.Equal((false, "Connecting"), (check.buttonPlay.activeSelf, check.textMessage.text));
        Assert.True(Host.RunUntil(() => check.textMessage.text != "Connecting", 10));
        Assert.Equal((false, "Error. Please check your internet connection!"), (check.buttonPlay.activeSelf, check.textMessage.text));

        using var proxy = ReachableProxy().Server;
        Host.Pause(false);
        Assert.True(Host.RunUntil(() => check.buttonPlay.activeSelf, 10));
        Assert.False(check.textMessage.gameObject.activeSelf);
        Assert.True(MyAdvertisement.instance.IsReady());
    }

    [Fact]
    public void J3_SceneChangeFadesAndKeepsLastingServices()
    {
        Launch();
        var (audio, data, navigation, config) = (AudioManagement.instance, DataManagement.instance, SceneNavigation.instance, RemoteConfigController.GetInstance());
        var overlay = Get<Image>(navigation, "overlayImage");
        Assert.Equal(0, overlay.color.a);
        navigation.LoadScene("Menu");
        Host.Run(0.3f);
        Assert.Equal("Home", Scene);
        Assert.True(overlay.raycastTarget);
        Assert.InRange(overlay.color.a, 0.3f, 0.9f);
        Assert.True(Host.RunUntil(() => Scene == "Menu"));
        Host.Run(1);
        Assert.False(overlay.raycastTarget);
        Assert.Equal(0, overlay.color.a);
        Assert.True(audio && data && navigation && config);

        Go("Splash");
        Host.Step();
        Assert.Same(audio, Object.FindObjectsOfType<AudioManagement>().Single());
        Assert.Same(data, Object.FindObjectsOfType<DataManagement>().Single());
        Assert.Same(navigation, Object.FindObjectsOfType<SceneNavigation>().Single());
    }

    [Fact]
    public void J4_MuteTogglesListenerAndIconAndClicksPlaySounds()
    {
        var game = Level(1);
        var icon = Get<Image>(game, "soundIcon");
        game.Mute();
        Assert.Equal((0f, "SoundOff"), (AudioListener.volume, icon.sprite.name));
        game.Mute();
        Assert.Equal((1f, "SoundOn"), (AudioListener.volume, icon.sprite.name));

        var click = new AudioClip();
        new GameObject("Button").AddComponent<ClickSFX>().PlaySound(click);
        Assert.Same(click, Sounds.Last());
    }

    [Fact]
    public void J5_LevelStartPlacesHeroesFacingEachOtherAndShowsTheLabel()
    {
        var game = Level(2);
        Assert.Equal(new Vector3(-6, 0.5f), Hero("FireBoy").transform.position);
        Assert.Equal(new Vector3(-4, 0.5f), Hero("WaterGirl").transform.position);
        Assert.Equal(-1, Hero("FireBoy").transform.GetChild(0).localScale.x);
        Assert.Equal(1, Hero("WaterGirl").transform.GetChild(0).localScale.x);
        Assert.Equal("Level: 2", Text("levelText"));
        Assert.Equal("Level Label Fade In", Host.LastPlayed(Get<Animator>(game, "levelLabelAnimator")));
        Host.Run(1.1f);
        Assert.Equal("Level Label Fade Out", Host.LastPlayed(Get<Animator>(game, "levelLabelAnimator")));
        Assert.False(Ui("ratingPanel").activeSelf);
        Assert.Equal(7, Camera.main.orthographicSize);
        Assert.Equal(Vector3.one, Object.FindObjectOfType<BackgroundResize>().transform.localScale);
    }

    [Fact]
    public void J6_OnlyTheControlledHeroWalksToTheWallAndJumpsFromTheFloor()
    {
        var game = Level(1);
        var (fire, water) = (Hero("FireBoy").transform, Hero("WaterGirl").transform);
        game.Horizontal(-1);
        Host.Run(0.2f);
        Assert.Equal("Walk", Played(fire.gameObject));
        Assert.Equal(1, fire.GetChild(0).localScale.x);
        Host.Run(1);
        Assert.InRange(fire.position.x, -8.1f, -7.9f);
        Assert.Equal(-4, water.position.x);
        game.Horizontal(0);
        Host.Step();
        Assert.Equal("Stand", Played(fire.gameObject));

        game.Jump();
        Assert.Equal("Jump", Sounds.Last().name);
        Assert.True(fire.GetComponent<Rigidbody2D>().velocity.y > 0);
        Put(fire.gameObject, -7, 3);
        game.Jump();
        Assert.Single(Sounds);
    }

    [Fact]
    public void J7_SwapPassesFocusAndRecoloursTheWorld()
    {
        SleepyMonster monster = null;
        GameObject tutorial = null;
        var game = Level(1, () =>
        {
            monster = RuleTests.Monster(Character.WaterGirl, new Vector3(0, 8));
            tutorial = Scenes.Make("Tutorial", new Vector3(-6, 0.5f));
            Scenes.Box<BoxCollider2D>(tutorial, 1, 1, true);
            Scenes.Set(tutorial.AddComponent<TutorialLevel1>(), "overlay", Scenes.Make("TutorialOverlay", active: false));
        });
        Host.Run(0.5f);
        var overlay = Get<GameObject>(tutorial.GetComponent<TutorialLevel1>(), "overlay");
        Assert.True(overlay.activeSelf);
        var (fireFloor, waterFloor) = (GameObject.FindGameObjectWithTag("FireFloor"), GameObject.FindGameObjectWithTag("WaterFloor"));
        var fireHazard = GameObject.FindGameObjectWithTag("FireObstacle").GetComponent<SpriteRenderer>();
        var skin = monster.GetComponentInChildren<SkinnedMeshRenderer>();
        Assert.Equal((Character.FireBoy, 1f, 0.3f, "Outside", 0.2f), (game.GET_currentCharaterFocus, fireFloor.GetComponent<Tilemap>().color.a, waterFloor.GetComponent<Tilemap>().color.a, fireHazard.sortingLayerName, skin.material.color.a));

        Host.PressKey(KeyCode.Q);
        Host.Step();
        Assert.Equal(Character.WaterGirl, game.GET_currentCharaterFocus);
        Assert.False(GameObject.FindGameObjectWithTag("FireBoyBackground"));
        Assert.True(GameObject.FindGameObjectWithTag("WaterGirlBackground"));
        Assert.Equal((0.3f, "Inside", 1f, "Outside"), (fireFloor.GetComponent<Tilemap>().color.a, fireFloor.GetComponent<TilemapRenderer>().sortingLayerName, waterFloor.GetComponent<Tilemap>().color.a, waterFloor.GetComponent<TilemapRenderer>().sortingLayerName));
        Assert.Equal((0.3f, "Inside"), (fireHazard.color.a, fireHazard.sortingLayerName));
        var (fireSkin, waterSkin) = (Hero("FireBoy").GetComponentInChildren<MeshRenderer>(), Hero("WaterGirl").GetComponentInChildren<MeshRenderer>());
        Assert.Equal((0.3f, "Inside", 0f, "Outside"), (Host.FillPhase(fireSkin), fireSkin.sortingLayerName, Host.FillPhase(waterSkin), waterSkin.sortingLayerName));
        Assert.Equal((1f, "Outside", 1f), (skin.material.color.a, skin.sortingLayerName, monster.eyeSleep.color.a));

        tutorial.GetComponent<TutorialLevel1>().Step2();
        Assert.False(overlay.activeSelf);
        Assert.Equal(Character.FireBoy, game.GET_currentCharaterFocus);
        Put(Hero("FireBoy"), -3, 0.5f);
        Put(Hero("FireBoy"), -6, 0.5f);
        Assert.False(overlay.activeSelf);
    }

    [Fact]
    public void J8_DeathRevivesAtCheckpointOrReplays()
    {
        var game = Level(1);
        Die();
        Assert.Equal(("Dead", "Cry", false, "Defeat"), (Played(Hero("WaterGirl")), Played(Hero("FireBoy")), Ui("controller").activeSelf, Sounds.Last().name));
        game = Reloaded(game);

        Put(Hero("FireBoy"), -5, 0.5f);
        Checkpoint();
        Put(Hero("FireBoy"), -3, 0.5f);
        Die();
        Host.Run(0.5f);
        Assert.Equal(new Vector3(-2, 4), Hero("WaterGirl").transform.position);
        Host.Run(0.6f);
        Assert.Same(game, GameManagement.instance);
        Assert.Equal(new Vector3(-4, 0.5f), Hero("WaterGirl").transform.position);
        Assert.Equal(new Vector3(-5, 0.5f), Hero("FireBoy").transform.position);
        Assert.True(Ui("controller").activeSelf);
    }

    [Fact]
    public void J9_HeartsSaveTheRightHeroAndBringHappiness()
    {
        GameObject ghost = null;
        SleepyMonster monster = null;
        Level(1, () =>
        {
            Scenes.Set(Object.FindObjectOfType<Stage>(), "condition", true);
            ghost = RuleTests.Ghost(new Vector3(0, 7), new Vector3(3, 7));
            monster = RuleTests.Monster(Character.FireBoy, new Vector3(0, 9));
        });
        var stage = Object.FindObjectOfType<Stage>();
        Put(Hero("FireBoy"), -6, 3);
        Assert.True(Get<GameObject>(stage, "fireBoyHeart").activeSelf);
        Assert.Equal("PickUp", Sounds.Last().name);
        Assert.Single(Object.FindObjectsOfType<Heart>());
        Put(Hero("FireBoy"), -6, 0.5f);
        var flag = Object.FindObjectOfType<Flag>();
        Assert.Equal(("fireBoyFlag(Clone)", new Vector3(-6, 0)), (flag.name, flag.transform.position));

        // Water Girl's heart, taken while Fire Boy has the focus.
        Checkpoint();
        flag = Object.FindObjectOfType<Flag>();
        Assert.Equal(("waterGirlFlag(Clone)", new Vector3(-4, 0)), (flag.name, flag.transform.position));
        Assert.Equal((false, false, true), (Get<GameObject>(stage, "fireBoyHeart").activeSelf, Get<GameObject>(stage, "waterGirlHeart").activeSelf, Get<GameObject>(stage, "happinessHeart").activeSelf));
        Assert.False(ghost);
        Assert.Equal("WakeUp", Host.LastPlayed(monster.anim));
        Host.Run(1.5f);
        Assert.True(monster.transform.position.x > 0.3f);
    }

    [Fact]
    public void J10_BothOnTheStageDanceAndMoveOn()
    {
        var game = Level(1);
        Win();
        Assert.Equal(("Dance", "Dance", false, "Victory"), (Played(Hero("FireBoy")), Played(Hero("WaterGirl")), Ui("controller").activeSelf, Sounds.Last().name));
        Assert.Equal((new Vector3(5.5f, 0.5f), new Vector3(6.5f, 0.5f)), (Hero("FireBoy").transform.position, Hero("WaterGirl").transform.position));
        Assert.Equal((-1f, 1f), (Hero("FireBoy").transform.GetChild(0).localScale.x, Hero("WaterGirl").transform.GetChild(0).localScale.x));
        Assert.True(Get<ParticleSystem>(Object.FindObjectOfType<Stage>(), "happinessFX").isPlaying);
        Win();
        Assert.Single(Sounds);
        Host.Run(1.5f);
        Assert.Equal("Level 1", Scene);
        Assert.True(Host.RunUntil(() => Scene == "Level 2"));
        Assert.Equal((1, 1, 0), (DataManagement.instance.CurrentLevel, DataManagement.instance.UnlockLevel, DataManagement.instance.SkipCount));
    }

    [Fact]
    public void J11_PauseRestartAndEscapeToMenu()
    {
        var game = Level(1);
        game.PauseGame();
        Assert.Equal(0, Time.timeScale);
        game.PauseGame();
        Assert.Equal(1, Time.timeScale);
        game.PauseGame();
        game.Again();
        Assert.Equal((1f, 5), (Time.timeScale, DataManagement.instance.SkipCount));
        game = Reloaded(game);
        Assert.Equal("Level 1", Scene);

        game.PauseGame();
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.Equal(1, Time.timeScale);
        Assert.True(Host.RunUntil(() => Scene == "Menu"));
    }

    [Fact]
    public void J12_LowRatingAsksForFeedback()
    {
        var game = Level(1);
        game.Rating(3);
        var stars = Get<Image[]>(game, "star");
        Assert.Equal(new[] { 0.8f, 0.8f, 0.8f, 1, 1 }, stars.Select(s => s.color.g));
        Assert.Equal((false, true, true, "5"), (Ui("ratingPanel").activeSelf, Ui("blackOverlay").activeSelf, Ui("feedbackButton").activeSelf, Text("feedbackCountDownText")));
        Assert.Equal(1, PlayerPrefs.GetInt("IsRate"));
        Host.Run(2);
        Assert.Equal("3", Text("feedbackCountDownText"));
        game.FeedbackButtonClick();
        Assert.Equal("https://docs.google.com/forms/d/FEEDBACK_FORM_ID/", Host.OpenedUrls.Single());
        Assert.False(Ui("feedbackButton").activeSelf || Ui("blackOverlay").activeSelf);
    }

    internal static GuideBoxController GuideBox()
    {
        var box = Scenes.Make("Guide").AddComponent<GuideBoxController>();
        Scenes.Box<CircleCollider2D>(box.gameObject, 1, 1);
        box.guideBox = Scenes.Make("Box", new Vector3(2, 2), box.transform);
        box.guideBox.AddComponent<SkinnedMeshRenderer>();
        box.fx = Scenes.Make("GuideFX").AddComponent<ParticleSystem>();
        box.timeAppear = 2;
        box.levelGuideUrls = new[] { "https://guide.example/level-1" };
        return box;
    }

    [Fact]
    public void J13_GuideBoxAppearsAndOpensTheWalkthrough()
    {
        GuideBoxController box = null;
        var game = Level(1, () => box = GuideBox());
        Assert.False(box.guideBox.activeSelf);
        Host.Run(2.1f);
        Assert.True(box.guideBox.activeSelf && box.fx.isPlaying);
        Host.Click(box.gameObject);
        Assert.Equal((true, true, "5"), (Ui("blackOverlay").activeSelf, Ui("guideButton").activeSelf, Text("guideText")));
        MyAdvertisement.instance.InitAds();
        game.GuideButtonClick();
        Assert.Equal("https://guide.example/level-1", Host.OpenedUrls.Single());
        Assert.False(box.guideBox.activeSelf || Ui("guideButton").activeSelf || Ui("blackOverlay").activeSelf);
    }

    [Fact]
    public void J14_RemoveAdsStaysUnpaidUntilAPurchaseGoesThrough()
    {
        Launch();
        var button = Get<GameObject>(Object.FindObjectOfType<RemoveAds>(), "removeAdsButton");
        Assert.True(button.activeSelf);
        Object.FindObjectOfType<RemoveAds>().RemoveAdsButtonClick();
        Assert.Equal((0, true), (DataManagement.instance.NoAds, button.activeSelf));
        InAppPurchase.instance.CompletePurchaseForTest();
        Assert.Equal((1, false), (DataManagement.instance.NoAds, button.activeSelf));

        Go("Home");
        Host.Step();
        Assert.False(Get<GameObject>(Object.FindObjectOfType<RemoveAds>(), "removeAdsButton").activeSelf);
    }

    [Fact]
    public void J15_TeleportAndSwitch()
    {
        Teleport from = null, to = null;
        GameObject door = null, pad = null;
        Level(1, () =>
        {
            (from, to) = (Pad(new Vector3(0, 3)), Pad(new Vector3(3, 3)));
            Scenes.Set(from, "target", to);
            pad = Scenes.Make("Switch", new Vector3(-6, 5));
            pad.AddComponent<SpriteRenderer>();
            Scenes.Box<BoxCollider2D>(pad, 1, 1, true);
            var trigger = pad.AddComponent<Trigger>();
            Scenes.Set(trigger, "activeSprite", new Sprite { name = "On" });
            Scenes.Set(trigger, "obstacleDoor", (door = Scenes.Make("Door")).AddComponent<ObstacleDoor>());
        });
        var fire = Hero("FireBoy");
        Put(fire, 0, 3);
        Assert.Equal(new Vector3(3, 4), fire.transform.position);
        Put(fire, 8, 4, 0.3f);
        Assert.False(to.teleport);
        Host.Run(0.3f);
        Assert.True(to.teleport);

        var camera = Camera.main.transform;
        Put(fire, -6, 5, 0.05f);
        Assert.Equal((false, "On"), (door.activeSelf, pad.GetComponent<SpriteRenderer>().sprite.name));
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        Host.Run(0.5f);
        Assert.Equal(new Vector3(0, 0, -10), camera.position);
        Put(fire, -6, 8);
        Put(Hero("WaterGirl"), -6, 5, 0.05f);
        Assert.Equal(new Vector3(0, 0, -10), camera.position);
    }

    static Teleport Pad(Vector3 at)
    {
        var pad = Scenes.Make("Teleport", at);
        Scenes.Box<BoxCollider2D>(pad, 1, 2, true);
        return Scenes.Set(pad.AddComponent<Teleport>(), "teleportParticle", pad.AddComponent<ParticleSystem>());
    }

    [Fact]
    public void J16_EndingCutscenePlaysThroughAndGoesHome()
    {
        GameEndingCutSceneController cutscene = null;
        Level(1, () =>
        {
            var timeline = new TimelineAsset();
            for (int i = 0; i < 8; i++) Host.AddTrack(timeline, 1 + i * 4);
            cutscene = Scenes.Make("Cutscene").AddComponent<GameEndingCutSceneController>();
            (cutscene.timelineAssetMobile, cutscene.timeLineAssetIpad) = (timeline, new TimelineAsset());
            cutscene.direct = cutscene.gameObject.AddComponent<PlayableDirector>();
            cutscene.animFireboy = Scenes.Make("Boy", parent: Scenes.Make("EndingBoy", active: false).transform).AddComponent<Animator>();
            cutscene.animWatergirl = Scenes.Make("Girl", parent: Scenes.Make("EndingGirl", active: false).transform).AddComponent<Animator>();
            (cutscene.animBigMonster_violet, cutscene.animHappyMonster) = (Scenes.Make("Big").AddComponent<Animator>(), Scenes.Make("Happy").AddComponent<Animator>());
            foreach (var fx in new[] { "fxWater", "fxBoy", "fxHappyMonsterAppear", "fxHappyMonsterAttack" })
                Scenes.Set(cutscene, fx, Scenes.Make(fx).AddComponent<ParticleSystem>());
            cutscene.cameraController = Object.FindObjectOfType<CameraController>();
            cutscene.msgEndingGame = Scenes.Make("Message").AddComponent<Text>();
        });
        var fire = Hero("FireBoy");
        cutscene.TrigerCinemactic();
        Host.Step();
        Assert.True(Object.FindObjectOfType<EventSystem>().enabled);
        cutscene.TrigerCinemactic();
        Assert.False(Object.FindObjectOfType<EventSystem>().enabled);
        Host.Run(1.1f);
        Assert.Equal("Disappear", Host.LastPlayed(Get<Animator>(GameManagement.instance, "controllerAniamtor")));
        Assert.False(fire.activeSelf);
        Assert.Equal((true, new Vector3(-6, 0.5f), "Dance"), (cutscene.animFireboy.transform.parent.gameObject.activeSelf, cutscene.animFireboy.transform.parent.position, Host.LastPlayed(cutscene.animWatergirl)));
        Host.Run(1.1f);
        Assert.Equal(("WakeUp", "Idle"), (Host.LastPlayed(cutscene.animBigMonster_violet), Host.LastPlayed(cutscene.animFireboy)));
        Assert.True(Host.RunUntil(() => Host.LastPlayed(cutscene.animWatergirl) == "Cry", 10));
        Assert.True(Host.RunUntil(() => cutscene.msgEndingGame.text == "Thanks for playing !!!", 60));
        Assert.Equal("Flying", Host.LastPlayed(cutscene.animHappyMonster));
        Assert.True(Host.RunUntil(() => cutscene.msgEndingGame.text == "New version will coming ,soon !!!", 10));
        Assert.True(Host.RunUntil(() => Scene == "Home", 10));
        Assert.Equal(1, DataManagement.instance.CurrentLevel);
    }

    [Fact]
    public void J17_RemindersFollowTheAppsLife()
    {
        Host.Start("Splash");
        NotificationManager.Scheduled.Add((TimeSpan.Zero, "old", "old"));
        NotificationManager.Displayed.Add((TimeSpan.Zero, "old", "old"));
        Assert.True(Host.RunUntil(() => Scene == "Home"));
        Assert.Empty(NotificationManager.Scheduled);
        Assert.Empty(NotificationManager.Displayed);
        Host.Pause(true);
        Host.Pause(true);
        Assert.Equal(new[] { 1.0, 3.0 }, NotificationManager.Scheduled.Select(n => n.delay.TotalDays));
        Assert.Equal("Fire and Ice couple need you!", NotificationManager.Scheduled[0].title);
        Host.Pause(false);
        Assert.Empty(NotificationManager.Scheduled);
        Host.Quit();
        Assert.Equal(2, NotificationManager.Scheduled.Count);
    }

    [Fact]
    public void J18_DesignerAids()
    {
        DesignTool tool = null;
        TilemapLimit limit = null;
        SleepyMonster monster = null;
        Level(1, () =>
        {
            tool = Scenes.Make("DesignTool").AddComponent<DesignTool>();
            tool.sizeCell = new Vector2(1, 1);
            limit = Scenes.Make("Limit").AddComponent<TilemapLimit>();
            Scenes.Set(limit, "topLeft", Scenes.Make("TopLeft", new Vector3(-11, 6)).transform);
            Scenes.Set(limit, "bottomRight", Scenes.Make("BottomRight", new Vector3(11, -4)).transform);
            monster = RuleTests.Monster(Character.FireBoy, new Vector3(0, 9));
        });
        Host.Step();
        Assert.True(tool);
        var floors = Object.FindObjectsOfType<Tilemap>();
        foreach (var floor in floors) Host.SetTiles(floor, 5);
        tool.ClearAllTile();
        Assert.All(floors, floor => Assert.Equal(0, Host.TileCount(floor)));
        tool.UnlockFullMap();
        Assert.Equal((false, 53), (PlayerPrefs.HasKey("ads_time"), DataManagement.instance.UnlockLevel));

        tool.gameObject.SendMessage("OnDrawGizmos");
        limit.gameObject.SendMessage("OnDrawGizmos");
        var corners = new[] { new Vector3(-11, 6), new Vector3(11, 6), new Vector3(11, -4), new Vector3(-11, -4) };
        Assert.Equal(8, Host.GizmoLines.Count);
        Assert.All(Host.GizmoLines, line => Assert.Equal(Color.red, line.color));
        Assert.Equal(corners.ToHashSet(), Host.GizmoLines.Take(4).Select(l => l.from).ToHashSet());
        Assert.Equal(corners.ToHashSet(), Host.GizmoLines.Skip(4).Select(l => l.from).ToHashSet());

        PlayerPrefs.DeleteAll();
        new GameObject("Chest").AddComponent<MobileChest>();
        Assert.Equal(53, DataManagement.instance.UnlockLevel);

        monster.distanceMove = 2.3f;
        monster.gameObject.SendMessage("OnValidate");
        Assert.Equal(2.5f, monster.distanceMove);
    }
}
