// A minigame's info popup: the info button toggles the panel, the close button inside hides it.
using System.Collections.Generic;
using UnityEngine;

public static class InfoScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        GameObject root = Scene.Root("MinigameInfo", typeof(MinigameInfoShower));
        MinigameInfoShower shower = root.GetComponent<MinigameInfoShower>();
        Scene.Button("ButtonInfo", root.transform);
        GameObject panel = Scene.Node("Panel", root.transform, typeof(CanvasGroup));
        shower.Group = panel.GetComponent<CanvasGroup>();
        shower.Text = Scene.Text("Text", panel.transform);
        Scene.Button("CloseInfo", panel.transform);
        Scene.Activate(root);
        shower.SetText(args.ContainsKey("text") ? args["text"] : "Match the gears to turn the wheel.");
    }
}
