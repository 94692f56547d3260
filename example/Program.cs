using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: starts at Splash, presses Play on Home, walks both heroes onto the Stage of
/// Level 1 and runs until Level 2 is active.
/// </summary>
public static class Program
{
    public static int Main()
    {
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("== Scene: " + scene.name);
        SceneManager.sceneLoaded += Scenes.Fill;
        Host.Start("Splash");
        if (!Host.RunUntil(() => Active("Home"))) return 1;
        // The Play button.
        SceneNavigation.instance.LoadScene("Level 1");
        if (!Host.RunUntil(() => Active("Level 1"))) return 1;
        Host.Run(0.5f);
        Walk("FireBoy");
        Host.PressKey(KeyCode.Q);
        Host.Step();
        Walk("WaterGirl");
        return Host.RunUntil(() => Active("Level 2")) ? 0 : 1;
    }

    static bool Active(string scene) => SceneManager.GetActiveScene().name == scene;

    // Holds the on-screen right button until the hero stands inside the Stage.
    static void Walk(string hero)
    {
        var stage = GameObject.FindGameObjectWithTag("Stage").transform.position;
        var body = GameObject.FindGameObjectWithTag(hero).transform;
        GameManagement.instance.Horizontal(1);
        Host.RunUntil(() => body.position.x >= stage.x - 0.5f, 10);
        GameManagement.instance.Horizontal(0);
        Console.WriteLine(hero + " reached the Stage at " + body.position);
    }
}
