// The heart dock's "+N" popup: shown with the amount, then animated as the dock does.
using System.Collections.Generic;
using UnityEngine;

public static class HeartScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        GameObject root = Scene.Root("HeartDockPlusPopup", typeof(CanvasGroup), typeof(HeartDockPlusPopup));
        HeartDockPlusPopup popup = root.GetComponent<HeartDockPlusPopup>();
        popup.CounterText = Scene.Text("CounterText", root.transform);
        Scene.Activate(root);
        popup.SetAmount(int.Parse(args.ContainsKey("amount") ? args["amount"] : "1"));
        popup.StartAnimation();
    }
}
