using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example host does, on the simulated clock, with the server stand-in on loopback.</summary>
public static class Play
{
    public static GameServer server = new GameServer { turnSeconds = 3 };
    /// <summary>The games and peers of the run, kept with their connections open until it ends.</summary>
    public static List<object> open = new List<object>();

    static Play()
    {
        server.start();
    }

    /// <summary>A new device: its own id and its own PlayerPrefs file.</summary>
    public static void newDevice()
    {
        open.Add(Scene.main);
        // Answers still on their way to the last test's game land there, not in the next one.
        DateTime end = DateTime.Now.AddMilliseconds(200);
        while (Scene.main != null && DateTime.Now < end)
        {
            Scene.frame();
            Thread.Sleep(1);
        }
        PlayerPrefs.path = Path.GetTempFileName();
        SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString();
        Main.isLocal = true;
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Builds the scene on a new device and waits until the profile from the server is stored, its command done.</summary>
    public static Main start()
    {
        newDevice();
        Main main = Scene.build();
        waitFor(() => PlayerPrefs.GetInt("UserVO.STORAGE_MONEY", -1) >= 0);
        return main;
    }

    /// <summary>The game asks for a game and waits; the peer asks and the game starts, the player moving first.</summary>
    public static void startMultiplayer(Peer peer)
    {
        Assert.True(Scene.press("multiplayer"));
        waitFor(() => shows("waitOpponentDialog"));
        peer.send("{\"do\":1,\"grid\":\"" + new string('0', 80) + "\"}");
        Assert.Equal(1, peer.read(1).GetProperty("result").GetInt32());
        waitFor(() => Scene.main.game.isPlaying && Scene.main.game.isPlayerStep);
        Scene.wait(1.1f);
    }

    /// <summary>Runs frames until the condition holds, with real time for the network.</summary>
    public static void waitFor(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(15);
        while (!condition() && DateTime.Now < end)
        {
            Scene.frame();
            Thread.Sleep(1);
        }
        Assert.True(condition());
    }

    public static bool shows(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static string text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }
}
