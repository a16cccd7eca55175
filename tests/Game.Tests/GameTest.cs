/*
 * Base for the game tests: the constructor resets the host and points GAME_DATA_PATH at a new
 * temporary folder. Wait runs the host for the given seconds with Program.FRAME, and Listen hooks
 * static EventManager events. Dispose unhooks them, resets the host again and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty scene, a fresh save folder and so a new player.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly List<EventData> Events = new List<EventData>();
    private readonly List<Action> _stopListening = new List<Action>();

    protected GameTest()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", _dataPath);
    }

    protected static GameManager Game
    {
        get { return Singleton<GameManager>.Instance; }
    }

    protected static Dictionary<string, string> Args(params string[] pairs)
    {
        var args = new Dictionary<string, string>();
        // An odd last item is dropped, and a repeated key keeps its later value: Args("a","1","b")
        // gives {a: 1}.
        for (int i = 0; i + 1 < pairs.Length; i += 2) args[pairs[i]] = pairs[i + 1];
        return args;
    }

    protected static void Wait(float seconds)
    {
        Host.Run(seconds, Program.FRAME);
    }

    /// <summary>Records the named EventManager events in Events until the test ends.</summary>
    protected void Listen(params string[] events)
    {
        foreach (string name in events)
        {
            EventInfo ev = typeof(EventManager).GetEvent(name);
            // The delegate is kept so the very same one can be removed later; the events are
            // static, so the target is null.
            EventManager.EventHandler record = Events.Add;
            ev.AddEventHandler(null, record);
            _stopListening.Add(() => ev.RemoveEventHandler(null, record));
        }
    }

    public void Dispose()
    {
        // Unhooking comes first, because the static events would otherwise keep filling this
        // instance's list in later tests.
        foreach (Action stop in _stopListening) stop();
        Host.Reset();
        if (Directory.Exists(_dataPath)) Directory.Delete(_dataPath, true);
    }
}
