using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootsTheMainMenuThroughTheSceneTableAndRunsFrames()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("game-data").FullName);
        EngineHost.Reset();
        GameHost.Boot();
        var output = new StringWriter();

        GameHost.Run(new StringReader("frames 100\n\nstate\nquit\n"), output);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Time.frameCount >= 101);
        Assert.Contains("UIMenuEventManager [UIMenuEventManager]", output.ToString());
        Assert.Contains("empty command", output.ToString());
    }
}
