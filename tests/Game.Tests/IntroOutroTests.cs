/*
 * Plays the intro and outro screens in simulated time and checks subtitles, art effects, skipping,
 * the completion state changes and the outro fade. OnIntroOutroShowedEvent is recorded wherever
 * the end matters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IntroOutroTests : GameTest
{
    [Fact]
    public void IntroPlaysSubtitlesAndArtThenRestoresMenuAndBoard()
    {
        Listen("OnIntroOutroShowedEvent");
        IntroScreen.Open(Args("parameter", "intro"));
        IntroOutroKeeper keeper = GameObject.Find("IntroOutroScreen").GetComponent<IntroOutroKeeper>();
        // Kept as a reference because it is checked again after the intro, when it should be
        // inactive.
        GameObject castleParent = keeper.DayCastleObject.transform.parent.gameObject;
        Assert.Null(GameObject.Find("match_3_main_menu"));
        Assert.Null(GameObject.FindGameObjectWithTag("Board"));
        Assert.True(castleParent.activeSelf);
        Assert.Null(GameObject.Find("ButtonSkip"));

        // Times from opening: the subtitle is empty at 1.9 s, intro_0 and the skip button appear
        // at 2.6 s, intro_1 at 40.1 s, the storm art at 45.1 s and intro_2 at 56.1 s.
        Wait(1.9f);
        Assert.Equal("", keeper.AText.text);
        Wait(0.7f);
        Assert.Equal(Localer.GetText("intro_0"), keeper.AText.text);
        Assert.NotNull(GameObject.Find("ButtonSkip"));
        Wait(37.5f);
        Assert.Equal(Localer.GetText("intro_1"), keeper.AText.text);

        Wait(5f);
        Assert.True(keeper.RainParticles[0].isPlaying);
        Assert.True(keeper.LightningParticles[0].isPlaying && keeper.LightningParticles[1].isPlaying);
        Assert.Equal(keeper.CastleBackSprite, keeper.CastleBack.sprite);
        Assert.Equal(keeper.CastleTopSprite, keeper.CastleTop.sprite);
        Assert.InRange(keeper.DayCastleObject.transform.localScale.x, 0.9f, 1f);
        Wait(11f);
        Assert.Equal(Localer.GetText("intro_2"), keeper.AText.text);

        // The art sequence ends before the cinematic: the logo fades out and the rain has stopped.
        Wait(45.7f);
        // At 101.8 s the end event is still not raised. By 103.8 s it is, with the menu and board
        // back and the castle art hidden.
        Assert.Empty(Events);
        Assert.InRange(keeper.LogoGroup.alpha, 0.1f, 0.9f);
        Assert.False(keeper.RainParticles[0].isPlaying);
        Wait(2f);
        Assert.Single(Events);
        Assert.Equal("intro", Events[0].Data["parameter"]);
        Assert.Equal(EIntroOutroState.IntroShowed, Game.Player.IntroOutroState);
        Assert.NotNull(GameObject.Find("match_3_main_menu"));
        Assert.NotNull(GameObject.FindGameObjectWithTag("Board"));
        Assert.False(castleParent.activeSelf);
        Assert.Null(GameObject.Find("IntroOutroWindow"));
    }

    [Fact]
    public void SkipEndsAtOnceRestoresSoundAndStopsTheChain()
    {
        Listen("OnIntroOutroShowedEvent");
        IntroScreen.Open(Args("parameter", "outro"));
        IntroOutroKeeper keeper = GameObject.Find("IntroOutroScreen").GetComponent<IntroOutroKeeper>();
        Wait(2.1f);
        // The volume is zeroed before skipping, so the assert below shows that the skip set it
        // back to the player's music volume.
        MusicManager.Instance.Music.volume = 0f;
        Button skip = GameObject.Find("ButtonSkip").GetComponent<Button>();
        // Two presses must raise only one end event.
        skip.Press();
        skip.Press();
        Assert.Single(Events);
        Assert.Equal("outro", Events[0].Data["parameter"]);
        Assert.Equal(Game.Player.MusicVolume, MusicManager.Instance.Music.volume);
        Assert.NotNull(GameObject.Find("match_3_main_menu"));

        Wait(1.1f);
        Assert.Null(GameObject.Find("IntroOutroWindow"));
        Assert.Equal(0f, keeper.ATextGroup.alpha);
        // A further minute raises nothing and the subtitle stays at outro_0, so the skip stopped
        // the timed chain.
        Wait(60f);
        Assert.Single(Events);
        Assert.Equal(Localer.GetText("outro_0"), keeper.AText.text);
        Assert.False(keeper.RainParticles[0].isPlaying);

        // Opened again, the window is seen again.
        IntroScreen.Replay(new[] { "outro" });
        Assert.Equal(1f, GameObject.Find("IntroOutroWindow").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ACinematicWithOneWaitEndsAfterItWithNoSubtitle()
    {
        // A single wait of 1 s and no subtitle after it: the end event comes by 1.2 s with the
        // Subtitle text still empty.
        Game.GameData.XMLIntroOutroData["short"] = new List<float> { 1f };
        Listen("OnIntroOutroShowedEvent");
        IntroScreen.Open(Args("parameter", "short"));
        Wait(1.2f);
        Assert.Single(Events);
        Assert.Equal("", GameObject.Find("Subtitle").GetComponent<Text>().text);
    }

    [Fact]
    public void CompletionMovesOnlyNoneAndOutroNeeded()
    {
        IntroScreen.Open(Args());
        IntroOutroUIController controller = GameObject.Find("IntroOutroWindow").GetComponent<IntroOutroUIController>();
        var expected = new Dictionary<EIntroOutroState, EIntroOutroState>
        {
            { EIntroOutroState.None, EIntroOutroState.IntroShowed },
            { EIntroOutroState.NotNeeded, EIntroOutroState.NotNeeded },
            { EIntroOutroState.IntroShowed, EIntroOutroState.IntroShowed },
            { EIntroOutroState.OutroNeeded, EIntroOutroState.OutroShowed },
            { EIntroOutroState.OutroShowed, EIntroOutroState.OutroShowed },
        };
        // The same controller is reused for each state. Only None and OutroNeeded move, to
        // IntroShowed and OutroShowed.
        foreach (KeyValuePair<EIntroOutroState, EIntroOutroState> pair in expected)
        {
            Game.Player.IntroOutroState = pair.Key;
            controller.OnIntroOutroCompleted();
            Assert.Equal(pair.Value, Game.Player.IntroOutroState);
        }
    }

    [Fact]
    public void OutroPlaysEachTimeTheWindowOpens()
    {
        OutroScreen.Open(Args());
        CanvasGroup outro = GameObject.Find("Outro").GetComponent<CanvasGroup>();
        Assert.Equal(0f, outro.alpha);
        Wait(3.1f);
        Assert.Equal(1f, outro.alpha);
        // Replay resets the fade at once: alpha is back to 0, and about half way 1.5 s later.
        OutroScreen.Replay(null);
        Assert.Equal(0f, outro.alpha);
        Wait(1.5f);
        Assert.InRange(outro.alpha, 0.4f, 0.6f);
    }
}
