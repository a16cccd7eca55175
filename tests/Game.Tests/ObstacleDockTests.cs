/*
 * Checks the obstacle item dock: slots created as items are collected, their counts and column
 * layout, gaps closed when a slot empties, the events raised when used items land, tutorials, and
 * save and load. Collect and Use repeat a board's two steps in opposite orders. Collect adds the
 * item to the player's count before raising the collected event, while Use raises the used event
 * before taking the item away. Slot finds a slot by name under the dock and gives null when there
 * is none. Count reads the slot's text and needs the slot to exist.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ObstacleDockTests : GameTest
{
    // As the board does: the item goes into the player's count, then the collected event.
    private static void Collect(string item)
    {
        // true adds one of the item to the player's stock; Use passes false to take one away.
        Game.Player.AddObstacleItem(GameData.GetInventoryItemFromString(item), true);
        EventData e = new EventData("ObstacleItemCollectedEvent");
        e.Data["itemName"] = item;
        e.Data["x"] = 300f;
        e.Data["y"] = 0f;
        Game.EventManager.CallOnObstacleItemCollectedEvent(e);
    }

    // As the board does: the used event, then the item leaves the player's count.
    private static void Use(string item, string key, object value)
    {
        EventData e = new EventData("ObstacleItemUsedEvent");
        e.Data["itemName"] = item;
        e.Data[key] = value;
        Game.EventManager.CallOnObstacleItemUsedEvent(e);
        Game.Player.AddObstacleItem(GameData.GetInventoryItemFromString(item), false);
    }

    private static GameObject Slot(string item)
    {
        // Slots are direct children of the dock, named ObstacleSlot_ followed by the item name.
        return GameObject.Find("ObstacleUnlockingItemsDock/ObstacleSlot_" + item);
    }

    private static string Count(string item)
    {
        return Slot(item).transform.Find("Count").GetComponent<Text>().text;
    }

    private static ObstacleUnlockingItemsDock Dock
    {
        // Looked up on every access, so it finds a dock rebuilt by a later DockScreen.Open.
        get { return GameObject.Find("ObstacleUnlockingItemsDock").GetComponent<ObstacleUnlockingItemsDock>(); }
    }

    [Fact]
    public void CollectedItemFliesIntoItsSlotAndCounts()
    {
        DockScreen.Open(Args());
        Collect("Insta_fire");
        Image icon = Slot("Insta_fire").transform.Find("Image").GetComponent<Image>();
        // At 0.5 s the slot's icon is still transparent while the collected item flies in. By 1.1
        // s it is opaque, shows the item's sprite and sits at the slot origin.
        Wait(0.5f);
        Assert.Equal(0f, icon.color.a);
        Wait(0.6f);
        Assert.Equal(1f, icon.color.a);
        Assert.Equal("Insta_fire", icon.sprite.name);
        Assert.Equal(Vector3.zero, icon.transform.localPosition);

        Collect("Insta_fire");
        Collect("Insta_bomb");
        Wait(0.9f);
        // The second Insta_fire raises the count to 2, while Insta_bomb gets no slot at all.
        Assert.Equal("2", Count("Insta_fire"));
        Assert.Null(Slot("Insta_bomb"));

        Wait(1.1f);
        // Tutorial 40 is marked as shown about 2 s after the first collection.
        Assert.True(Game.Player.IsTutorialShowed("40"));
        EventData signal = new EventData("OnTutorSignalEvent");
        signal.Data["id"] = (int)Tutor.Action.ARROW_AT_FIRE_ITEM;
        signal.Data["arrow_to"] = "40";
        Game.EventManager.CallOnTutorSignalEvent(signal);
        Assert.NotNull(GameObject.Find("ObstacleUnlockingItemsDock/ObstacleSlot_Insta_fire/arrow_at_fire"));
        Game.EventManager.CallOnTutorialWindowClosedEvent(new EventData("OnTutorialWindowClosedEvent"));
        Wait(0.7f);
        Assert.Null(GameObject.Find("ObstacleUnlockingItemsDock/ObstacleSlot_Insta_fire/arrow_at_fire"));
    }

    [Fact]
    public void SlotsFillColumnsOfFourAndCloseTheGapOfAnEmptiedOneAndTheTutorialIsAskedForOnce()
    {
        Listen("OnOpenFormNeededEvent");
        DockScreen.Open(Args());
        string[] items = { "Insta_fire", "Insta_tornado", "OB_doorkey", "treasure_map", "triangle_gem" };
        foreach (string item in items) Collect(item);
        Collect("Insta_fire");
        // Dock height 400, slot height 80: rows 90 apart from y 160, columns 100 apart.
        Assert.Equal(new Vector3(0, 160, 0), Slot("Insta_fire").transform.localPosition);
        Assert.Equal(new Vector3(0, -110, 0), Slot("treasure_map").transform.localPosition);
        Assert.Equal(new Vector3(100, 160, 0), Slot("triangle_gem").transform.localPosition);
        Wait(1.2f);
        // Six collections, including a repeat, ask for tutorial 14 only once.
        Assert.Single(Events, e => Equals(e.Data["id"], "14"));

        Use("Insta_fire", "handled_by_powerup", true);
        Use("Insta_tornado", "handled_by_powerup", true);
        // Using one of the two Insta_fire items leaves the slot with a count of 1. Using the only
        // Insta_tornado empties its slot, which then reports Vector3.zero from GetSlotPosition.
        Assert.Equal("1", Count("Insta_fire"));
        Assert.Equal(Vector3.zero, Dock.GetSlotPosition("Insta_tornado"));
        Wait(0.4f);
        // With the gap closed, OB_doorkey moves up from -20 to the second row at 70. triangle_gem
        // drops into the first column's fourth row at -110, while GetSlotPosition reports it 50 to
        // the right.
        Assert.Equal(new Vector3(0, 70, 0), Slot("OB_doorkey").transform.localPosition);
        Assert.Equal(1f, Slot("OB_doorkey").GetComponent<Image>().canvasRenderer.GetAlpha());
        Assert.Equal(new Vector3(0, -110, 0), Slot("triangle_gem").transform.localPosition);
        Assert.Equal(new Vector3(50, -110, 0), Dock.GetSlotPosition("triangle_gem"));
        Wait(1.6f);
        // The emptied slot is gone by 2 s, and the slot still in use keeps exactly one Image
        // child.
        Assert.Null(Slot("Insta_tornado"));
        Assert.NotNull(Slot("Insta_fire"));
        Assert.Single(Slot("Insta_fire").transform.Cast<Transform>(), t => t.name.StartsWith("Image"));
    }

    [Fact]
    public void UsedItemsFlyAndRaiseTheirEventsWhenTheyLand()
    {
        Listen("OnPlayObstacleUnlockAnimEvent", "OnUsePowerupAfterItemAnimEvent", "OnUnlockGemLockersEvent", "OnTryUnlockCaveEvent");
        DockScreen.Open(Args());
        foreach (string item in new[] { "OB_doorkey", "treasure_map", "Insta_tornado", "circle_gem" }) Collect(item);
        Wait(1.1f);
        // Collecting these four items raises only OnTryUnlockCaveEvent.
        Assert.Equal(new[] { "OnTryUnlockCaveEvent" }, Events.Select(e => e.Name));

        // The key is used by obstacle 1 through the event alone, not through Use, so the player's
        // count is not reduced.
        EventData e = new EventData("ObstacleItemUsedEvent");
        e.Data["itemName"] = "OB_doorkey";
        e.Data["handled_by_obstacle"] = true;
        e.Data["obstacleId"] = 1;
        Game.EventManager.CallOnObstacleItemUsedEvent(e);
        Use("Insta_tornado", "handled_by_powerup", true);
        Wait(0.5f);
        // Obstacle 1 is not flipped: the key flies mirrored.
        Assert.True(Slot("OB_doorkey").transform.Find("Image").localScale.x < 0);
        Wait(0.5f);

        EventData gem = new EventData("GemBlockerKeyUsedEvent");
        gem.Data["itemName"] = "circle_gem";
        gem.Data["canvas"] = null;
        gem.Data["position"] = new Vector3(10, 20, 0);
        gem.Data["start_cell"] = "3:4";
        Game.EventManager.CallOnGemBlockerKeyUsedEvent(gem);
        // IsGemsWorks is set at once, before the gem lands.
        Assert.True(Game.Player.MatchBoardData.IsGemsWorks);
        Wait(1f);
        // The three use events are raised on landing, in the order in which the items were used.
        Assert.Equal(new[] { "OnTryUnlockCaveEvent", "OnPlayObstacleUnlockAnimEvent", "OnUsePowerupAfterItemAnimEvent", "OnUnlockGemLockersEvent" }, Events.Select(x => x.Name));
        Assert.Equal(1, Events[1].Data["obstacleId"]);
        Assert.Equal("Insta_tornado", Events[2].Data["instaPowerupItem"]);
        Assert.Equal("3:4", Events[3].Data["start_cell"]);
    }

    [Fact]
    public void SaveKeepsHeldItemsAndLoadRebuildsTheDock()
    {
        DockScreen.Open(Args());
        Collect("Insta_fire");
        Collect("Insta_fire");
        Collect("OB_doorkey");
        Collect("Insta_tornado");
        // Insta_tornado is collected and then used, so it is not among the saved items.
        Use("Insta_tornado", "handled_by_powerup", true);
        Game.Player.GemBlockerItems.Add(GameData.ItemType.oval_gem);
        EventData save = new EventData("ObstacleItemSaveLoadEvent");
        save.Data["Save"] = true;
        Game.EventManager.CallOnObstacleItemSaveLoadEvent(save);
        // Saving twice stores the list once, not twice over; Insta_fire appears once for each item
        // held.
        Game.EventManager.CallOnObstacleItemSaveLoadEvent(save);
        Assert.Equal(new[] { "Insta_fire", "Insta_fire", "OB_doorkey" }, Game.Player.SavedLevelData.CollectedOBItems);
        Assert.Equal(new[] { GameData.ItemType.oval_gem }, Game.Player.SavedLevelData.CollectedGemBlockerItems);

        // The level is left and later restored: a new dock, the player's items gone.
        Wait(1f);
        Object.Destroy(Dock.gameObject);
        Wait(0.1f);
        Game.Player.ObstacleItems.Clear();
        Game.Player.GemBlockerItems.Clear();
        DockScreen.Open(Args());
        EventData load = new EventData("ObstacleItemSaveLoadEvent");
        load.Data["Load"] = true;
        Game.EventManager.CallOnObstacleItemSaveLoadEvent(load);

        // On load, OB_doorkey is rebuilt in the second row at 70, behind the Insta_fire slot.
        Assert.Equal(new Vector3(0, 70, 0), Slot("OB_doorkey").transform.localPosition);
        Assert.Null(Slot("Insta_tornado"));
        Image icon = Slot("Insta_fire").transform.Find("Image").GetComponent<Image>();
        Assert.Equal(1f, icon.color.a);
        // The restored icon is opaque at scale 0.6, to three decimal places.
        Assert.Equal(0.6f, icon.transform.localScale.x, 3);
        // The player's count is 2 at once, but the slot's text reads 2 only after 1 s.
        Assert.Equal(2, Game.Player.GetObstcleItemsCount(GameData.ItemType.Insta_fire));
        Wait(1f);
        Assert.Equal("2", Count("Insta_fire"));
        Assert.Equal(1, Game.Player.GetObstcleItemsCount(GameData.ItemType.OB_doorkey));
        Assert.Equal(new[] { GameData.ItemType.oval_gem }, Game.Player.GemBlockerItems);
    }
}
