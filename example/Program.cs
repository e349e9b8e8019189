// The example host: does the part of Unity's player that the game needs and no more. It builds
// the scene, runs its frames in real time and takes one command a line from standard input:
// press NAME, tap X Y, drag NAME X Y, vk UID FIRST LAST, wait S, look. Its one argument names
// the device (default device1): the device id, and the file of its PlayerPrefs.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

string device = args.Length > 0 ? args[0] : "device1";
SystemInfo.deviceUniqueIdentifier = device;
PlayerPrefs.path = device + ".prefs";
Main.isLocal = true;
Scene.realTime = true;
Scene.build();

BlockingCollection<string> lines = new BlockingCollection<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
        lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

while (!lines.IsCompleted)
{
    string line;
    if (lines.TryTake(out line))
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length > 0 ? words[0] : "")
            {
                case "press":
                    if (!Scene.press(words[1])) Console.WriteLine("no button " + words[1]);
                    break;
                case "tap": Scene.tap(int.Parse(words[1]), int.Parse(words[2])); break;
                case "drag": Scene.drag(words[1], int.Parse(words[2]), int.Parse(words[3])); break;
                case "vk": Scene.main.vkLogin(int.Parse(words[1]), words[2], words[3]); break;
                case "wait": Scene.wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "look": Console.Write(Scene.look()); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(line + ": " + e.Message);
        }
    }
    Scene.frame();
}
