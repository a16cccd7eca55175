// The outro window with its Outro child; "replay" opens it again.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Open builds the OutroWindow with its Outro child, activates it, slides it in with Show, then
/// calls Replay once so the form opens straight away.
/// </summary>
public static class OutroScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        GameObject window = Scene.Root("OutroWindow", typeof(OutroUIController));
        Scene.Node("Outro", window.transform, typeof(CanvasGroup), typeof(Outro));
        Scene.Activate(window);
        window.GetComponent<OutroUIController>().Show();
        Replay(null);
    }

    public static void Replay(string[] args)
    {
        // GameObject.Find only sees active objects, so this needs the OutroWindow that Open built
        // to exist and be switched on.
        GameObject.Find("OutroWindow").GetComponent<OutroUIController>().OpenForm(new EventData("OnOpenFormNeededEvent"));
    }
}
