using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs J21-J27, J48: stats, combat, animals, fishing, day and night, water, movement, power-ups, in the GameScene of a new game.
public class PlayerWorldTests
{
    // Boots the host, starts a new game and runs until the player stands in GameScene; the exceptions logged from then on.
    static List<string> NewGame()
    {
        var exceptions = StartTests.Boot();
        GameHost.Run(new StringReader("frames 20\nclick LevelLoader.NewGame GameScene\nframes 30\n"), new StringWriter());
        return exceptions;
    }

    static string Host(string commands)
    {
        var output = new StringWriter();
        foreach (string line in commands.Split('\n')) GameHost.Execute(line, output);
        return output.ToString();
    }

    static T Find<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    [Fact]
    public void Debug1()
    {
        var ex = NewGame();
        var tree = Find<EnvironmentItemSource>("Tree");
        System.Console.WriteLine("tree " + tree.Health.CurrentValue + "/" + tree.Health.MaxValue + " " + tree.objectType);
        Host("click EquipSystem.EquipItem 1");
        for (int i = 0; i < 5; i++)
        {
            Host("pointer 640 360\nbutton Pickup down\nframes 2\nbutton Pickup up\nframes 2\nanim Player(Clone) AttackMarker 1\nframes 2\nanim Player(Clone) AttackMarker 0\nframes 2");
            System.Console.WriteLine("tree " + tree.Health.CurrentValue + "/" + tree.Health.MaxValue + " " + tree.objectType + " " + PlayerAttack.instance.damageType + " " + PlayerAttack.instance.addDamage);
        }
        Host("frames 20");
        System.Console.WriteLine("tree active " + tree.gameObject.activeSelf + " " + string.Join(",", Object.FindObjectsOfType<EnvironmentItemSource>().Select(t => t.name + t.transform.position + t.Health.CurrentValue)));
        foreach (var e in ex) System.Console.WriteLine(e);
    }
}
