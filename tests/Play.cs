using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example host does, on the simulated clock.</summary>
public static class Play
{
    public static Main start()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Main.isLocal = true;
        UnityEngine.Random.InitState(1);
        Main main = Scene.build();
        waitFor(() => shows("alertDialog"));
        Assert.True(Scene.press("alertOk"));
        return main;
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
