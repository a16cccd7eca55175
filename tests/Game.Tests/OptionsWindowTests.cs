/*
 * Checks the options window opened through OptionsScreen with a scene argument. In the match3
 * scene its buttons ask for forms through OnOpenFormNeededEvent; in other scenes they act
 * directly. The tests cover settings written to the player, the relaxed-mode button, how closing
 * treats SavedLevel, and popups opened by catchers. Click presses a button found by name. Active
 * looks a child up under the window and can report it inactive, which GameObject.Find could not,
 * since it returns only active objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsWindowTests : GameTest
{
    private static OptionsWindowUIController Window
    {
        get { return GameObject.Find("options_window").GetComponent<OptionsWindowUIController>(); }
    }

    private static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().Press();
    }

    private static bool Active(string name)
    {
        return HelperFunctions.GetChildGameObject(Window.gameObject, name).activeSelf;
    }

    [Fact]
    public void OptionsShowSavedSettingsStoreChangesAndOpenCredits()
    {
        Game.Player.MusicVolume = 0.6f;
        OptionsScreen.Open(Args("scene", "castle"));
        Scrollbar music = GameObject.Find("Scrollbar_Music").GetComponent<Scrollbar>();
        Assert.Equal(0.6f, music.value);

        music.value = 0.3f;
        GameObject.Find("Checkbox_Tutorials").GetComponent<Toggle>().isOn = false;
        // The scrollbar and toggle changes go straight to the player and to the music source, with
        // no separate save step.
        Assert.Equal(0.3f, Game.Player.MusicVolume);
        Assert.Equal(0.3f, MusicManager.Instance.Music.volume);
        Assert.False(Game.Player.Tutorials);

        Click("ButtonCredits");
        // Credits closes the window and switches to the credits scene within 0.4 s.
        Wait(0.4f);
        Assert.Null(GameObject.Find("options_window"));
        Assert.Equal(UIConsts.SCENE_ID.CREDITS_SCENE, Game.GameFlow.GetCurrentScene());
    }

    [Fact]
    public void InMatch3ButtonsAskForFormsAndTheBoardHearsAnimations()
    {
        Listen("OnOpenFormNeededEvent", "OnUpdateAnimationsShowing");
        // A SavedLevel of 1 marks a level in progress. In match3 the buttons only ask for forms,
        // so it is still 1 afterwards.
        Game.Player.SavedLevel = 1;
        OptionsScreen.Open(Args("scene", "match3"));
        OptionsWindowUIController window = Window;
        Assert.True(Active("ButtonQuit"));
        Assert.False(Active("ButtonCredits"));
        Assert.True(Active("ButtonRestart"));

        GameObject.Find("Checkbox_Animations").GetComponent<Toggle>().isOn = false;
        Click("ModeButton");
        Click("ButtonHelp");
        Click("ButtonRestart");
        Click("ButtonQuit");
        Click("ButtonClose");

        // The events follow the click order: animations toggle, mode, help, restart, quit. Close
        // raises none of the listened events, hence the count of 5.
        Assert.Equal(false, Events[0].Data["s"]);
        Assert.Equal("relaxed_mode", Events[1].Data["type"]);
        Assert.Equal(UIConsts.FORM_ID.HELP, Events[2].Data["form"]);
        Assert.Equal("options", Events[2].Data["caller"]);
        Assert.Equal("confirm_restart", Events[3].Data["type"]);
        Assert.Equal("confirm_quit", Events[4].Data["type"]);
        Assert.Equal(UIConsts.FORM_ID.CONFIRM_WINDOW, Events[4].Data["form"]);
        Assert.Equal(5, Events.Count);
        // In match3 the mode button only asks for the relaxed_mode confirmation; it does not flip
        // the flag.
        Assert.False(Game.Player.RelaxedMode);
        Assert.Equal(1, Game.Player.SavedLevel);
        Wait(0.4f);
        Assert.False(window.gameObject.activeSelf);
    }

    [Fact]
    public void ElsewhereModeFlipsAndClosingAfterAChangeClearsTheSavedLevelForTheNextStartToo()
    {
        Listen("OnUpdateAnimationsShowing");
        Game.Player.SavedLevel = 1;
        OptionsScreen.Open(Args("scene", "castle"));
        OptionsWindowUIController window = Window;
        Assert.False(Active("ButtonQuit") || Active("ButtonRestart"));
        GameObject.Find("Checkbox_Animations").GetComponent<Toggle>().isOn = false;
        // Outside match3, the animations toggle raises no event.
        Assert.Empty(Events);

        Click("ModeButton");
        Assert.True(Game.Player.RelaxedMode);
        Assert.True(GameObject.Find("Checkbox_RelaxedMode").GetComponent<Toggle>().isOn);
        // Flipping the mode twice returns it to where it started, so closing keeps SavedLevel at
        // 1.
        Click("ModeButton");
        Click("ButtonClose");
        Assert.Equal(1, Game.Player.SavedLevel);

        Wait(0.4f);
        window.Show();
        // A single net change followed by closing clears SavedLevel to -1.
        Click("ModeButton");
        Click("ButtonClose");
        Assert.Equal(-1, Game.Player.SavedLevel);

        // Opened again with a newer saved level and closed unchanged, the window keeps it.
        Wait(0.4f);
        Game.Player.SavedLevel = 2;
        OptionsScreen.Reopen(new string[0]);
        Click("ButtonClose");
        Assert.Equal(2, Game.Player.SavedLevel);

        // What changed is kept at the application's quit for the next start.
        Host.Quit();
        Host.Reset();
        Assert.True(Game.Player.RelaxedMode);
    }

    [Fact]
    public void CatchersOpenOnePopupAtATimeAndATapClosesIt()
    {
        OptionsScreen.Open(Args("scene", "castle"));
        // A catcher opens its popup and hides itself. Opening another catcher closes the first
        // popup and brings its catcher back.
        Click("PopupCatcher_0");
        Wait(0.3f);
        Assert.True(Active("Popup_0"));
        Assert.False(Active("PopupCatcher_0"));

        Click("PopupCatcher_1");
        Wait(0.3f);
        Assert.False(Active("Popup_0"));
        Assert.True(Active("PopupCatcher_0"));
        Assert.True(Active("Popup_1"));

        Window.PopupCatcher_1OnClick();
        Wait(0.3f);
        Assert.False(Active("Popup_1"));
        Assert.True(Active("PopupCatcher_1"));

        Click("PopupCatcher_2");
        // A tap on the screen closes the open popup.
        Program.Tap(new Vector2(10f, 10f));
        Wait(0.3f);
        Assert.False(Active("Popup_2"));
    }
}
