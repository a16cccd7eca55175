// The options window as its scene holds it, opened from a scene (scene=match3, castle, ...);
// saved=<level> gives the player a saved level.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class OptionsScreen
{
    /// <summary>
    /// Entry i is the localised text key for Popup_i. The building loop reads exactly these four.
    /// </summary>
    private static readonly string[] PopupTexts = { "RelaxedModePopup", "AnimationsPopup", "TutorialsPopup", "SkipMinigamesPopup" };

    /// <summary>
    /// The controller kept from the last Open, so later Reopen commands reach the same window. It
    /// is null before any options screen is opened.
    /// </summary>
    private static OptionsWindowUIController _controller;

    public static void Open(Dictionary<string, string> args)
    {
        // The scene switch comes before the window is built, so the scene Reopen reads from
        // GameFlow is the one requested, "castle" by default.
        string scene = args.ContainsKey("scene") ? args["scene"] : "castle";
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(scene);
        if (args.ContainsKey("saved")) Singleton<GameManager>.Instance.Player.SavedLevel = int.Parse(args["saved"]);

        GameObject root = Scene.Root("options_window", typeof(OptionsWindowUIController));
        Transform window = Scene.Node("OptionsWindow", root.transform).transform;
        for (int i = 0; i < 4; i++)
        {
            AutosizedPopup popup = Scene.Node("Popup_" + i, window, typeof(CanvasGroup), typeof(AutosizedPopup)).GetComponent<AutosizedPopup>();
            popup.Group = popup.GetComponent<CanvasGroup>();
            popup.Text = Scene.Text("Text", popup.transform, Localer.GetText(PopupTexts[i]));
            // Each popup's catcher button is a sibling of the popup under the window, not a child
            // of it.
            Scene.Button("PopupCatcher_" + i, window);
        }
        foreach (string name in new[] { "ButtonQuit", "ButtonCredits", "ButtonHelp", "ButtonRestart", "ButtonClose", "ModeButton" })
            Scene.Button(name, window);
        // The restart button alone gets a CanvasGroup on top of its button parts.
        window.Find("ButtonRestart").gameObject.AddComponent<CanvasGroup>();
        foreach (string name in new[] { "Music", "Sound", "Voice" })
        {
            GameObject bar = Scene.Node("Scrollbar_" + name, window, typeof(Scrollbar), typeof(OptionsScrollbar));
            // Each bar's OptionsScrollbar is pointed at the Scrollbar on the same object.
            bar.GetComponent<OptionsScrollbar>().AScrollbar = bar.GetComponent<Scrollbar>();
        }
        foreach (string name in new[] { "Tutorials", "RelaxedMode", "Animations", "SkipMinigames" })
            Scene.Text("Label", Scene.Node("Checkbox_" + name, window, typeof(Toggle)).transform, name);
        Scene.Activate(root);

        _controller = root.GetComponent<OptionsWindowUIController>();
        // The first opening uses no arguments, so any saved level comes only from the "saved" key
        // read above.
        Reopen(new string[0]);
    }

    /// <summary>Shows the window and opens it from the current scene; saved=N first gives the player
    /// a newer saved level.</summary>
    public static void Reopen(string[] args)
    {
        // The first word's first six characters are dropped without being checked, so "saved=7"
        // sets the saved level to 7.
        if (args.Length > 0) Singleton<GameManager>.Instance.Player.SavedLevel = int.Parse(args[0].Substring("saved=".Length));
        _controller.Show();
        EventData e = new EventData("OnOpenFormNeededEvent");
        // The form is told the scene GameFlow currently reports, the same one show's state line
        // prints.
        e.Data["scene"] = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene();
        _controller.OpenForm(e);
    }
}
