/*
 * A background thread queues lines from standard input, and the main loop runs them between
 * frames, steps the loaded scene by one thirtieth of a second and sleeps until the next frame is
 * due. A wait command holds later commands back until its real-time deadline. The loop stops when
 * quit is set or after input ends, and network links and any registered room are released
 * afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: loads "MainMenu", runs 30 frames a second in real time, prints the scripts'
/// log lines and reads commands from standard input (see README.md).
/// </summary>
public static class Program
{
    const float Frame = 1f / 30f;

    public static void Main()
    {
        var commands = new ConcurrentQueue<string>();
        var ended = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            ended = true;
        }) { IsBackground = true }.Start();

        Scenes.Boot();
        var clock = Stopwatch.StartNew();
        double next = 0, waitUntil = 0;
        while (!Application.quit)
        {
            // Commands that return 0 run back to back before the same frame, while "wait 2" moves
            // the deadline two seconds ahead, so the next command is held while about 60 frames
            // still step.
            while (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryDequeue(out var line))
                waitUntil = clock.Elapsed.TotalSeconds + Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            // The loop ends on its own only after input is exhausted and the last wait has
            // elapsed, so a trailing wait keeps frames running.
            if (ended && commands.IsEmpty && clock.Elapsed.TotalSeconds >= waitUntil) break;
            SceneManager.Step(Frame);
            next += Frame;
            var sleep = next - clock.Elapsed.TotalSeconds;
            // next grows by a fixed step, so a frame that overruns leaves sleep negative and the
            // following frames run without sleeping until the schedule is met again.
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        Network.Disconnect();
        MasterServer.UnregisterHost();
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; returns how long the next one waits.</summary>
    public static float Run(string[] words)
    {
        if (words.Length == 0) return 0;
        // Arguments are read by position, and Number uses the invariant culture, so a hold time is
        // written 0.5, not 0,5.
        switch (words[0])
        {
            case "click":
                Click(words[1]);
                break;
            case "key":
                Input.PressKey(words[1]);
                break;
            case "hold":
                Input.HoldKey(words[1], Number(words[2]));
                break;
            case "axis":
                Input.SetAxis(words[1], Number(words[2]));
                break;
            case "touch":
                Input.AddTouch(Number(words[1]), Number(words[2]), Number(words[3]));
                break;
            case "wait":
                return Number(words[1]);
            case "load":
                SceneManager.LoadScene(words[1]);
                break;
            case "look":
                Look();
                break;
            case "quit":
                Application.quit = true;
                break;
            default:
                Console.WriteLine("unknown command: " + string.Join(" ", words));
                break;
        }
        return 0;
    }

    /// <summary>Calls the public method on the active script that has it, as a button wired to it would; a networked pet that is not this side's comes last.</summary>
    public static void Click(string method)
    {
        // OrderBy on a bool puts false first and otherwise keeps scene order, so scripts without a
        // NetworkView or on this side's view are tried before remote ones. DeclaredOnly counts
        // only a method declared on the script's own class.
        var target = SceneManager.Scripts()
            .OrderBy(s => s.GetComponent<NetworkView>() is NetworkView v && !v.isMine)
            .FirstOrDefault(s => s.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
        if (target == null) Console.WriteLine("no active script has " + method);
        else SceneManager.Call(target, method);
    }

    static void Look()
    {
        Console.WriteLine($"scene {SceneManager.current}, timeScale {Time.timeScale}, audio pause {AudioListener.pause} volume {AudioListener.volume}");
        // Only active objects are listed, with quoted text only for an enabled Text and a
        // bracketed clip only when an Animation has one.
        foreach (var g in SceneManager.objects.Where(g => g.activeInHierarchy))
        {
            var text = g.GetComponent<Text>();
            var clip = g.GetComponent<Animation>()?.clip;
            Console.WriteLine($"  {g.name}" + (text != null && text.enabled ? $" \"{text.text}\"" : "") + (clip != null ? $" [{clip}]" : "") + $" at {g.transform.position}");
        }
    }
}
