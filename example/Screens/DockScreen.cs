// The match-3 dock of collected obstacle items, with the slot prefab the project holds and two
// obstacles on the board (1 plain, 2 flipped) for the door key to open.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class DockScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        MatchLevelData board = Singleton<GameManager>.Instance.Player.MatchBoardData;
        board.ObstaclesData[1] = new ObstacleData();
        board.ObstaclesData[2] = new ObstacleData { Flipped = true };
        Scene.Activate(Dock(null));
    }

    /// <summary>The dock under the parent, its slot prefab registered; still inactive.</summary>
    public static GameObject Dock(Transform parent)
    {
        GameObject slot = Scene.Node("ObstacleUnlockingItemsContainer", null, typeof(Image), typeof(ObstacleItemSlotController));
        ((RectTransform)slot.transform).sizeDelta = new Vector2(95f, 80f);
        Scene.Node("Image", slot.transform, typeof(Image));
        slot.GetComponent<ObstacleItemSlotController>().CountText = Scene.Text("Count", slot.transform);
        Host.Register("Prefabs/UI/match_3_main_menu/ObstacleUnlockingItemsContainer", slot);

        GameObject root = Scene.Root("ObstacleUnlockingItemsDock", typeof(ObstacleUnlockingItemsDock));
        root.transform.SetParent(parent, false);
        ((RectTransform)root.transform).sizeDelta = new Vector2(200f, 400f);
        return root;
    }

    /// <summary>"add &lt;item&gt; [n]": the board's part, n of the item put into the player's count
    /// (before it raises the collected event), or taken out with a negative n (after a use).</summary>
    public static void Add(string[] args)
    {
        int n = args.Length > 1 ? int.Parse(args[1]) : 1;
        for (int i = 0; i < Math.Abs(n); i++)
            Singleton<GameManager>.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(args[0]), n > 0);
    }
}
