// A lantern of the cave scene, listening for the final cave animation while it lives.
using System.Collections.Generic;
using UnityEngine;

public static class LanternScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        Scene.Activate(Scene.Root("Lantern", typeof(Lantern)));
    }

    /// <summary>"destroy": the lantern goes, as when its scene unloads.</summary>
    public static void Destroy(string[] args)
    {
        Object.Destroy(GameObject.Find("Lantern"));
        Host.Frame(Program.FRAME);
    }

    public static void Show(string[] args)
    {
        System.Console.WriteLine("lanterns listening to OnPlayFinalCaveAnimation: " + Listeners("OnPlayFinalCaveAnimation"));
    }

    /// <summary>How many lanterns the event would call.</summary>
    public static int Listeners(string eventName)
    {
        var field = typeof(EventManager).GetField(eventName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var handler = (System.Delegate)field.GetValue(null);
        return handler == null ? 0 : System.Linq.Enumerable.Count(handler.GetInvocationList(), d => d.Target is Lantern);
    }
}
