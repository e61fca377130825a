// Shared set-up for the tests: every test starts the game anew as the host does (a fresh engine,
// its own save folder, the boot scene from host/), then drives it with the host's commands.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    /// <summary>A fresh engine with an empty save folder of its own; nothing built yet.</summary>
    public static string Fresh()
    {
        if (Assets.Dir == null) Assets.Dir = Path.Combine(Here(), "..", "..", "data");
        EngineLoop.Reset();
        UnityEngine.Random.seed = 1;   // the fights' rolls: the same each run
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
        Environment.SetEnvironmentVariable("UNITY_APP_DATA", Assets.Dir);
        LanguageTextManager.StringsPath = Path.Combine(Assets.Dir, "strings.json");
        return dir;
    }

    /// <summary>Boots the game as the host does, in the save folder given (a new one if null),
    /// and lets a second pass.</summary>
    public static void Boot(string dir = null)
    {
        if (dir == null) Fresh();
        else
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
        }
        Scenes.BuildBoot();
        Wait(1);
    }

    /// <summary>A returning player: a first start saved with the tutorials finished, then the
    /// game started again on that save, on the home screen. Gives the save folder.</summary>
    public static string Returning()
    {
        string dir = Fresh();
        Boot(dir);
        TutorialManager.Instance.IsTutorialLevelFinish = true;
        TutorialManager.Instance.IsTutorialUIFInish = true;
        GameManager.Instance.SaveImmediately();
        Boot(dir);
        Wait(2);
        return dir;
    }

    /// <summary>A returning player sent into a level of a tower, as LevelSelectController.DoGoToCombat
    /// does. Gives the save folder.</summary>
    public static string Level(string tower, string stage)
    {
        string dir = Returning();
        GameManager.Instance.SelectedTowerId = tower;
        GameManager.Instance.SelectedStageId = stage;
        GameManager.Instance.GotoState(GameManager.State.COMBAT);
        return dir;
    }

    /// <summary>Lets that many seconds of frames pass.</summary>
    public static void Wait(float seconds) { Program.Run((int)Math.Ceiling(seconds * 30)); }

    /// <summary>A host command line: "tap NAME", "key Escape", "wait 2", "show".</summary>
    public static void Do(string line) { Program.Do(line); }

    /// <summary>What the host prints for a command line.</summary>
    public static string Said(string line)
    {
        TextWriter console = Console.Out;
        StringWriter said = new StringWriter();
        Console.SetOut(said);
        try { Program.Do(line); }
        finally { Console.SetOut(console); }
        return said.ToString();
    }

    static string Here([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
}
