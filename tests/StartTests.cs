using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static player loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // A fresh data folder and engine, the host's boot (MainMenu), and the exceptions logged from then on.
    public static List<string> Boot()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("game-data").FullName);
        EngineHost.Reset();
        DropDeadHandlers();
        PlayerPrefs.DeleteAll();
        var exceptions = new List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
        GameHost.Boot();
        return exceptions;
    }

    // A restart of the game is a new process: the handlers that the game's static events held for the objects that
    // EngineHost.Reset destroyed go with them (handlers of live objects and plain delegates stay).
    public static void DropDeadHandlers()
    {
        foreach (Type t in typeof(GameVersion).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && f.GetValue(null) is Delegate d)
                    f.SetValue(null, Delegate.Combine(d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object o) || o != null).ToArray()));
        // and a SingletonMonoBehaviour that went with them is made again on its next use, as in a new process
        foreach (Type t in typeof(GameVersion).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType
            && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>)))
            t.BaseType.GetField("_isDestroyed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    [Fact]
    public void BootsTheMainMenuThroughTheSceneTableAndRunsFrames()
    {
        var exceptions = Boot();
        var output = new StringWriter();

        GameHost.Run(new StringReader("frames 100\n\nstate\nquit\n"), output);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Time.frameCount >= 101);
        Assert.Contains("UIMenuEventManager [UIMenuEventManager]", output.ToString());
        Assert.Contains("ContentManager [ContentManager]", output.ToString());
        Assert.Contains("empty command", output.ToString());
        Assert.Empty(exceptions);
    }

    [Fact]
    public void NewGameFromTheMainMenuGoesThroughTheLoadingSceneIntoTheGameScene()
    {
        var exceptions = Boot();
        var output = new StringWriter();

        GameHost.Run(new StringReader("frames 20\nclick LevelLoader.NewGame GameScene\nframes 100\nstate\nquit\n"), output);

        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("loadingScene").isLoaded);
        Assert.True(MySingleton.isNewGame);
        Assert.Contains("Player(Clone) [PlayerStats", output.ToString());
        Assert.NotNull(PlayerStats.instance);
        Assert.Empty(exceptions);
    }
}
