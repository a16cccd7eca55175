/*
 * Drives the Finley dialog window with taps and simulated time, reading the visible speech from
 * the bubble's Text and checking the order of the recorded EventManager events. Bubble returns
 * null whenever the bubble object is absent, and the tests read that as the gap between speeches
 * or the end. PlayToEnd resets the host and the event list, so one test can play several runs with
 * different arguments.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class FinleyWindowTests : GameTest
{
    private const string Restore = "Pick an upgrade below to start restoring it.";

    public FinleyWindowTests()
    {
        Listen("OnOpenFormNeededEvent", "OnTutorSignalEvent", "OnUISwitchNeededEvent");
    }

    private static string Bubble()
    {
        GameObject bubble = GameObject.Find("FinleyBigBubble");
        return bubble == null ? null : bubble.GetComponentInChildren<Text>().text;
    }

    /// <summary>
    /// Joins the events in the order they were raised, each as its name and its data values, for
    /// example OnTutorSignalEvent(-1,show_restore_arrow).
    /// </summary>
    private string Raised()
    {
        return string.Join(" ", Events.Select(e => e.Name + "(" + string.Join(",", e.Data.Values) + ")"));
    }

    [Fact]
    public void FinleyGreetsPlayerByNameAdvancesOnClicksThenHidesWithBlur()
    {
        Game.Player.Name = "Ann";
        FinleyScreen.Open(Args());
        Wait(1f);
        Assert.Equal("Welcome home, Ann! The castle has seen better days.", Bubble());
        Assert.False(GameObject.Find("FinleyBigBubble").GetComponent<Button>().enabled);
        Program.Tap(Vector2.zero);
        Wait(0.7f);
        Assert.Equal(Restore, Bubble());

        // After the last tap, at 0.8 s the camera blur is on and part way, with blurSize between
        // 0.2 and 0.8. Another 0.8 s later it is off, the window is gone and both end events were
        // raised.
        Program.Tap(Vector2.zero);
        Wait(0.8f);
        BlurOptimized blur = Camera.main.GetComponent<BlurOptimized>();
        Assert.True(blur.enabled);
        Assert.InRange(blur.blurSize, 0.2f, 0.8f);
        Wait(0.8f);
        Assert.False(blur.enabled);
        Assert.Null(GameObject.Find("FinleyWindow"));
        Assert.Equal("OnUISwitchNeededEvent(upgrades,True) OnTutorSignalEvent(-1,show_restore_arrow)", Raised());
    }

    [Fact]
    public void SpeechAdvancesByItselfAfterItsWaitAndAClickCompletesItOnce()
    {
        FinleyScreen.Open(Args());
        Wait(0.6f);
        // A tap at 0.6 s completes the first speech. It must still be shown 3 s later, so the
        // completing tap did not also advance the dialog.
        Program.Tap(Vector2.zero);
        Wait(3f);
        Assert.StartsWith("Welcome home", Bubble());

        Program.Tap(Vector2.zero);
        Assert.Null(Bubble());
        Wait(0.4f);
        Assert.Equal(Restore, Bubble());
        // The first speech's own wait ends here (5.1 s): it must not skip the second one.
        Wait(2f);
        Assert.Equal(Restore, Bubble());
        // 0.3 s + 44 characters * 0.08 s after the second speech showed.
        Wait(1.9f);
        Assert.Null(Bubble());
        Wait(0.8f);
        Assert.Null(GameObject.Find("FinleyWindow"));
    }

    private string PlayToEnd(params string[] args)
    {
        Host.Reset();
        Events.Clear();
        FinleyScreen.Open(Args(args));
        Wait(0.9f);
        string first = Bubble();
        Program.Tap(Vector2.zero);
        Wait(0.9f);
        Program.Tap(Vector2.zero);
        Wait(1.5f);
        Assert.Null(GameObject.Find("FinleyWindow"));
        return first + " | " + Raised();
    }

    /// <summary>
    /// The test expects upgraded=all to change the first line and to replace the restore arrow with
    /// the final message window, and param=replay to drop both, leaving only the UI switch.
    /// </summary>
    [Fact]
    public void DialogEndOpensFinalMessageOrRestoreArrowButAReplayNeither()
    {
        Assert.Equal("Welcome home, Player! The castle has seen better days. | OnUISwitchNeededEvent(upgrades,True) OnTutorSignalEvent(-1,show_restore_arrow)", PlayToEnd());
        Assert.Equal("You did it, Player! Every stone is back in place. | OnOpenFormNeededEvent(confirm_window,final_message,)", PlayToEnd("upgraded", "all"));
        Assert.Equal("You did it, Player! Every stone is back in place. | OnUISwitchNeededEvent(upgrades,True)", PlayToEnd("upgraded", "all", "param", "replay"));
        Assert.Equal("Welcome home, Player! The castle has seen better days. | OnUISwitchNeededEvent(upgrades,True)", PlayToEnd("param", "replay"));
    }
}
