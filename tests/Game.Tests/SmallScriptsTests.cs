/*
 * Tests several small UI and game scripts by opening a screen with Args, finding objects by name,
 * pressing buttons and advancing time with Wait. The assertions then check text, alpha, active
 * state, the current scene, event listener counts or recorded events.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallScriptsTests : GameTest
{
    [Fact]
    public void HudShowsLevelAndOpensLevelList()
    {
        HudScreen.Open(Args());
        Assert.Equal("1 / Castle Gate", GameObject.Find("LevelNameText").GetComponent<Text>().text);

        GameObject.Find("ButtonLevelSelect").GetComponent<Button>().Press();
        // Pressing the level select button should switch the flow to the debug level list scene.
        Assert.Equal(UIConsts.SCENE_ID.DEBUG_LEVELLIST, Game.GameFlow.GetCurrentScene());
    }

    [Fact]
    public void HeartPopupSignsAmountThenFadesMovesAndGoes()
    {
        HeartScreen.Open(Args("amount", "5"));
        Text text = GameObject.Find("CounterText").GetComponent<Text>();
        Assert.Equal("+5", text.text);
        // A negative amount shows only its own minus sign, while the positive 5 above gets a "+"
        // prefix.
        GameObject.Find("HeartDockPlusPopup").GetComponent<HeartDockPlusPopup>().SetAmount(-2);
        Assert.Equal("-2", text.text);

        // The waits add up: at 0.6s the text is fully opaque, at 2.1s it has risen to y 20, at
        // 2.7s the group has faded to 0, and by 3.2s the popup is destroyed.
        Wait(0.6f);
        Assert.Equal(1f, text.color.a, 2);
        Wait(1.5f);
        Assert.Equal(20f, text.transform.localPosition.y, 1);
        CanvasGroup group = GameObject.Find("HeartDockPlusPopup").GetComponent<CanvasGroup>();
        Wait(0.6f);
        Assert.Equal(0f, group.alpha, 2);
        Wait(0.5f);
        Assert.Null(GameObject.Find("HeartDockPlusPopup"));
    }

    [Fact]
    public void InfoPopupTogglesAndIgnoresClicksWhileTweening()
    {
        InfoScreen.Open(Args());
        MinigameInfoShower shower = GameObject.Find("MinigameInfo").GetComponent<MinigameInfoShower>();
        Button info = GameObject.Find("ButtonInfo").GetComponent<Button>();
        Assert.False(shower.Group.gameObject.activeSelf);

        info.Press();
        Wait(0.1f);
        Assert.True(shower.IsLocked);
        // This second press comes 0.1s into the fade while the shower is locked, so it is ignored.
        // At 0.25s the fade-in has finished and the lock is released.
        info.Press();
        Wait(0.15f);
        Assert.Equal(1f, shower.Group.alpha);
        Assert.False(shower.IsLocked);

        info.Press();
        Wait(0.25f);
        Assert.False(shower.Group.gameObject.activeSelf);
    }

    [Fact]
    public void InfoPopupForcedPathsSetAlphaAtOnce()
    {
        InfoScreen.Open(Args());
        MinigameInfoShower shower = GameObject.Find("MinigameInfo").GetComponent<MinigameInfoShower>();
        shower.ShowPopup();
        // The force call sets alpha to 1 at once and clears the lock. The 0.3s wait then checks
        // that the tween started by ShowPopup does not change alpha afterwards.
        shower.ShowPopupForce();
        Assert.Equal(1f, shower.Group.alpha);
        Assert.False(shower.IsLocked);
        Wait(0.3f);
        Assert.Equal(1f, shower.Group.alpha);

        shower.HidePopupForce();
        Assert.Equal(0f, shower.Group.alpha);
        Assert.False(shower.Group.gameObject.activeSelf);
    }

    [Fact]
    public void LanternListensOnlyWhileAlive()
    {
        LanternScreen.Open(Args());
        Assert.Equal(1, LanternScreen.Listeners("OnPlayFinalCaveAnimation"));
        LanternScreen.Destroy(new string[0]);
        Assert.Equal(0, LanternScreen.Listeners("OnPlayFinalCaveAnimation"));
        // The event is raised after the lantern is destroyed to show that nothing still reacts to
        // it.
        Game.EventManager.CallOnPlayFinalCaveAnimation(new EventData("OnPlayFinalCaveAnimation"));
    }

    [Fact]
    public void DataAssetsStartWithEmptyLists()
    {
        Assert.Empty(ScriptableObject.CreateInstance<GearsLevelData>().ExtraPins);
        Assert.Empty(ScriptableObject.CreateInstance<PotionMixingLevelData>().Flasks);
        Assert.Null(default(LeaderboardData).Name);
        Assert.Equal(ETrophyType.None, default(ETrophyType));
    }

    [Fact]
    public void WithTutorialsOffOnlyAForcedTutorialIsAskedFor()
    {
        Listen("OnOpenFormNeededEvent");
        Game.Settings.SetTutorials(false);
        // Tutorials are off and this request is not forced, so no event is raised and the tutorial
        // is not marked as shown.
        Game.ShowTutorial("3", false);
        Assert.Empty(Events);
        Assert.False(Game.Player.IsTutorialShowed("3"));

        Game.ShowTutorialDelayed("4", 0.5f, true);
        // A forced tutorial still waits its 0.5s delay: nothing has happened at 0.4s, and by 0.6s
        // exactly one event carries id "4".
        Wait(0.4f);
        Assert.Empty(Events);
        Wait(0.2f);
        Assert.Equal("4", Assert.Single(Events).Data["id"]);
        Assert.True(Game.Player.IsTutorialShowed("4"));
    }
}
