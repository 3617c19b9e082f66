using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the example's scenes in a clean engine and plays typed lines, as the host does.
/// </summary>
public static class Level
{
    public static readonly List<string> Sounds = new List<string>();
    public static readonly List<string> Errors = new List<string>();

    public static void Load(string scene = "Level_1", int seed = 1)
    {
        Engine.Reset();
        Random.InitState(seed);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "test-playerprefs.txt");
        Scenes.Register();
        Application.logMessageReceived -= OnLog;
        Application.logMessageReceived += OnLog;
        Sounds.Clear();
        Errors.Clear();
        SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Step();
    }

    public static void AfterCutscene(int seed = 1)
    {
        Load("Level_1", seed);
        Play("wait 200");
    }

    public static void Play(params string[] lines)
    {
        foreach (var line in lines) Program.Play(line);
    }

    public static T One<T>() where T : Object => Object.FindObjectsOfType<T>().Single();

    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    public static PlayerController Player => One<PlayerController>();

    public static EntityHealth Barrel => One<EntityHealth>();

    /// <summary>
    /// Puts an object where the test needs it: the given distance in front of the player.
    /// </summary>
    public static void Place(Component target, float ahead) => target.transform.position = Player.transform.position + Player.transform.forward * ahead;

    private static void OnLog(string message, string trace, LogType type)
    {
        if (message.StartsWith("PlayOneShot ")) Sounds.Add(message.Substring(12));
        else if (type != LogType.Log) Errors.Add(message);
    }
}
