// The match-3 HUD: the level caption and the level-select button wired as the inspector does.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class HudScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        GameObject root = Scene.Root("HUD", typeof(MatchBoardGUI));
        MatchBoardGUI gui = root.GetComponent<MatchBoardGUI>();
        gui.LevelNameText = Scene.Text("LevelNameText", root.transform);
        GameObject levels = Scene.Node("ButtonLevelSelect", root.transform, typeof(Image), typeof(Button));
        levels.GetComponent<Button>().onClick.AddListener(gui.ShowLevelSelectScreen);
        Scene.Activate(root);
        Host.Frame(Program.FRAME);
    }
}
