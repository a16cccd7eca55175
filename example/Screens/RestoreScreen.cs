// The restore (upgrade) panel: its card prefab, six slots, a sprite per upgrade, the scroll and buy
// buttons and one temp view button. gold=N gives the player gold first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class RestoreScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        // The gold value must parse as an int, or int.Parse throws before anything is built.
        if (args.ContainsKey("gold")) Singleton<GameManager>.Instance.Player.Gold = int.Parse(args["gold"]);
        GameObject card = Scene.Root("UpgradeItem", typeof(UpgradeItem));
        // The card's icon, chain and bought children are wired here, before Host.Asset hands the
        // card to the panel as its prefab.
        UpgradeItem item = card.GetComponent<UpgradeItem>();
        item.Icon = Scene.Button("Icon", card.transform).GetComponent<Image>();
        item.Chain = Scene.Node("Chain", card.transform, typeof(Image));
        item.Bought = Scene.Node("Bought", card.transform, typeof(Image));

        GameObject root = Scene.Root("RestorePanel", typeof(RestorePanel));
        RestorePanel panel = root.GetComponent<RestorePanel>();
        panel.UpgradeItemPrefab = Host.Asset(card);
        // Six slots 200 units apart along x: i=0 gives -500 and i=5 gives 500, so the row is
        // centred on zero.
        panel.SlotsPoses = Enumerable.Range(0, 6).Select(i => new Vector3(-500f + 200f * i, 0f, 0f)).ToList();
        // One sprite per entry of UpgradesList, in list order, so a sprite's index matches its
        // upgrade's index.
        panel.UpgradesSpritesTemp = Singleton<GameManager>.Instance.GameData.UpgradesList.Select(u => Sprite.Blank("upgrade_" + u)).ToList();
        panel.ButtonLeft = Scene.Button("ButtonLeft", root.transform).GetComponent<Button>();
        panel.ButtonRight = Scene.Button("ButtonRight", root.transform).GetComponent<Button>();
        panel.ItemsContainer = Scene.Node("Items", root.transform).transform;
        // Parented to the items container's transform rather than to the panel root, so it follows
        // that container.
        panel.BuyButton = Scene.Button("ButtonBuy", panel.ItemsContainer);
        Scene.Node("TempView", root.transform, typeof(TempUpgradesViewButton));
        Scene.Activate(root);
        Host.Frame(Program.FRAME);
    }
}
