/*
 * Checks the castle restore panel: its four visible cards, paging with the arrow buttons, buying
 * with gold, the starting page, unchaining, and a purchase without enough gold. Cards gathers
 * every active UpgradeItem and orders them by local x, so Names gives the visible page from left
 * to right. Own marks the first count upgrades of GameData's list as bought at level 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RestorePanelTests : GameTest
{
    private static Button Press(string path)
    {
        Button button = GameObject.Find(path).GetComponent<Button>();
        button.Press();
        return button;
    }

    private static UpgradeItem[] Cards()
    {
        // Only active objects are searched, so cards on hidden pages are left out.
        return Host.ActiveObjects().Select(g => g.GetComponent<UpgradeItem>()).Where(c => c != null).OrderBy(c => c.transform.localPosition.x).ToArray();
    }

    private static string[] Names()
    {
        return Cards().Select(c => c.UpgradeName).ToArray();
    }

    private static void Own(int count)
    {
        foreach (string upgrade in Game.GameData.UpgradesList.Take(count)) Game.Player.Upgrades[upgrade] = 1;
    }

    [Fact]
    public void PanelScrollsSelectsAndBuys()
    {
        RestoreScreen.Open(Args("gold", "500"));
        Assert.Equal(new[] { "gate", "bridge", "wall", "tower" }, Names());
        // The first page starts with the left button disabled.
        Assert.False(GameObject.Find("ButtonLeft").GetComponent<Button>().enabled);

        // The right button shifts the view by one card, not a whole page.
        Press("ButtonRight");
        Wait(0.5f);
        Assert.Equal(new[] { "bridge", "wall", "tower", "well" }, Names());
        Assert.True(GameObject.Find("ButtonLeft").GetComponent<Button>().enabled);

        // On the shifted page item_1 is wall. Its purchase costs 150 (500 to 350), yet Cards()[0],
        // bridge, is the card that shows as upgraded and bridge is the upgrade saved.
        Press("item_1/Icon");
        Press("ButtonBuy");
        Assert.Equal(350, Game.Player.Gold);
        Assert.True(Cards()[0].Upgraded);
        Assert.Equal(1, Game.Player.TrophiesItems[ETrophyType.RebuildXUpgradesToTheCastle0].Value);
        Assert.Equal(1, Settings.Load(Game.GameData).User.Upgrades["bridge"]);
    }

    [Fact]
    public void PanelStartsOnThePageOfTheFirstUpgradeNotBought()
    {
        Own(5);
        Game.Player.UnchainedUpgrades = 8;
        RestoreScreen.Open(Args());
        // With five owned and eight unchained, the panel opens on this page.
        Assert.Equal(new[] { "well", "garden", "stable", "chapel" }, Names());
        Press("item_0/Icon");
        // The first card is already owned, so selecting it shows no Buy button.
        Assert.Null(GameObject.Find("ButtonBuy"));

        Own(9);
        // The user-changed event rebuilds the page from the new ownership; the right button is
        // disabled on the last page.
        Game.EventManager.CallOnUserChangedEvent(new EventData("OnUserChangedEvent"));
        Assert.Equal(new[] { "stable", "chapel", "hall", "flag" }, Names());
        Assert.False(GameObject.Find("ButtonRight").GetComponent<Button>().enabled);
    }

    [Fact]
    public void BuyingTheLastUnchainedUpgradeUnchainsTheNextFour()
    {
        Own(2);
        RestoreScreen.Open(Args("gold", "1000"));
        Press("item_2/Icon");
        Press("ButtonBuy");
        // The third card is bought from the start page, which completes the trophy; no unchaining
        // is running 4.1 s later.
        Assert.True(Game.Player.TrophiesItems[ETrophyType.RebuildXUpgradesToTheCastle0].Completed);
        Wait(4.1f);
        Assert.False(RestorePanel.InUnchaining);

        // Buying the fourth card raises the unchained count to 8. After paging right and 6.2 s,
        // the new cards still show their chain while unchaining runs, and left stays disabled
        // until it ends.
        Press("item_3/Icon");
        Press("ButtonBuy");
        Press("ButtonRight");
        Wait(6.2f);
        Assert.Equal(new[] { "well", "garden", "stable", "chapel" }, Names());
        Assert.Equal(8, Game.Player.UnchainedUpgrades);
        Assert.True(RestorePanel.InUnchaining);
        Assert.True(Cards()[3].Chain.activeSelf);
        Assert.False(GameObject.Find("ButtonLeft").GetComponent<Button>().enabled);

        Wait(2.3f);
        Assert.False(RestorePanel.InUnchaining);
        Assert.All(Cards(), c => Assert.False(c.Chain.activeSelf));
        Assert.True(GameObject.Find("ButtonLeft").GetComponent<Button>().enabled);
    }

    [Fact]
    public void WithoutEnoughGoldTheCardShakesAndNothingChanges()
    {
        Listen("OnChangeUpgradeVariantNeededEvent");
        RestoreScreen.Open(Args("gold", "50"));
        Press("item_0/Icon");
        Press("ButtonBuy");
        Wait(0.1f);
        // The icon is off its resting x of 0 while it shakes.
        Assert.NotEqual(0f, GameObject.Find("item_0/Icon").transform.localPosition.x);
        Assert.Equal(50, Game.Player.Gold);
        Assert.Equal(0, Game.Player.Upgrades["gate"]);
        Assert.False(RestorePanel.InUnchaining);

        // A later confirm raises two variant events, with states f and then s, and the upgrade
        // still stays at 0.
        Game.EventManager.CallOnConfirmUpgradeEvent(new EventData("OnConfirmUpgradeEvent"));
        Assert.Equal(new object[] { "f", "s" }, Events.Select(e => e.Data["state"]));
        Assert.Equal(0, Game.Player.Upgrades["gate"]);
    }
}
