// The voiced dialog window: its panel with the big bubble (hidden until a speech) and the skip
// button, and the main camera with the blur that Hide runs. upgraded=all buys every upgrade first.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class FinleyScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        // Only the key's presence is checked, so any value, even "upgraded=no", buys every upgrade
        // in the game's list.
        if (args.ContainsKey("upgraded"))
            foreach (string upgrade in Singleton<GameManager>.Instance.GameData.UpgradesList) Singleton<GameManager>.Instance.Player.Upgrades[upgrade] = 1;
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(BlurOptimized));
        camera.tag = "MainCamera";
        // The blur starts disabled, so show reports whether the window turned it on and at what
        // size.
        camera.GetComponent<BlurOptimized>().enabled = false;

        GameObject root = Scene.Root("FinleyWindow", typeof(FinleyWindowUIController));
        GameObject panel = Scene.Node("FinleyWindow_Fon", root.transform, typeof(Image));
        GameObject bubble = Scene.Node("FinleyBigBubble", panel.transform, typeof(Image), typeof(Button), typeof(UIButton), typeof(DialogBubble));
        bubble.GetComponent<DialogBubble>().BubbleText = Scene.Text("Text", bubble.transform);
        // The bubble is hidden before the root activates, so it only appears once a speech shows
        // it.
        bubble.SetActive(false);
        Scene.Button("ButtonSkip", panel.transform);
        // The root activates only after its children and fields are in place, as a loaded scene
        // would wake it.
        Scene.Activate(root);

        var window = root.GetComponent<FinleyWindowUIController>();
        window.Show();
        var e = new EventData("OnOpenFormNeededEvent");
        // Without a "param" key the form opens with an empty string as its parameter.
        e.Data["param"] = args.ContainsKey("param") ? args["param"] : string.Empty;
        window.OpenForm(e);
    }

    public static void Show(string[] args)
    {
        BlurOptimized blur = Camera.main.GetComponent<BlurOptimized>();
        // The blur size is rounded to two decimals.
        Console.WriteLine("blur " + (blur.enabled ? "on" : "off") + " size=" + Math.Round(blur.blurSize, 2));
    }
}
