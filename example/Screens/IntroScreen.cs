// The cinematic: the menu canvas with the window and its keeper, the castle and the Board.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class IntroScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        // The canvas root stays inactive while the window and keeper are wired. It is activated
        // last, after the Board.
        GameObject canvas = Scene.Root("UICanvas");
        Scene.Node("ClicksCatcher", canvas.transform);
        Scene.Text("Title", Scene.Node("match_3_main_menu", canvas.transform).transform, "Main menu");
        GameObject window = Scene.Node("IntroOutroWindow", canvas.transform, typeof(IntroOutroUIController));
        // The keeper's audio, faders, subtitle, skip button and particle fields are wired by hand,
        // as the inspector would set them.
        IntroOutroKeeper keeper = Scene.Node("IntroOutroScreen", window.transform, typeof(IntroOutroKeeper), typeof(AudioSource)).GetComponent<IntroOutroKeeper>();
        keeper.ASource = keeper.GetComponent<AudioSource>();
        keeper.BlackFaderGroup = Scene.Node("BlackFader", keeper.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        keeper.LogoGroup = Scene.Node("Logo", keeper.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        keeper.AText = Scene.Text("Subtitle", keeper.transform);
        keeper.ATextGroup = keeper.AText.gameObject.AddComponent<CanvasGroup>();
        keeper.SkipButton = Scene.Button("ButtonSkip", keeper.transform).GetComponent<UIButton>();
        keeper.RainParticles = new List<ParticleSystem> { Scene.Node("Rain", keeper.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        keeper.LightningParticles = new List<ParticleSystem>();
        // The keeper gets one rain system and two lightning systems, named Lightning0 and
        // Lightning1.
        for (int i = 0; i < 2; i++) keeper.LightningParticles.Add(Scene.Node("Lightning" + i, keeper.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        keeper.CastleBackSprite = Sprite.Blank("castle_back_ruined");
        keeper.CastleTopSprite = Sprite.Blank("castle_top_ruined");

        GameObject castle = Scene.Node("DayCastle", Scene.Root("IntroCastle").transform);
        // DayCastle is inactive, and its IntroCastle root is not activated here. GameObject.Find
        // in Show therefore prints nothing until both become active.
        castle.SetActive(false);
        GameObject board = Scene.Root("Board", typeof(IntroAnimationKeeper));
        // The tag is set before activation, so lookups by the "Board" tag find this object once it
        // wakes.
        board.tag = "Board";
        IntroAnimationKeeper art = board.GetComponent<IntroAnimationKeeper>();
        art.DayCastle = castle;
        art.CastleBack = Scene.Node("CastleBack", castle.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        art.CastleBack.sprite = Sprite.Blank("castle_back_day");
        art.CastleTop = Scene.Node("CastleTop", castle.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        art.CastleTop.sprite = Sprite.Blank("castle_top_day");
        art.WeatherObject = Scene.Node("Weather", castle.transform);
        // The Board activates before the canvas, so its IntroAnimationKeeper is awake when the
        // window and keeper under the canvas wake.
        Scene.Activate(board);
        Scene.Activate(canvas);

        // A "parameter" key is forwarded to Replay. Without it, Replay opens the intro.
        Replay(args.ContainsKey("parameter") ? new[] { args["parameter"] } : new string[0]);
    }

    /// <summary>Shows the window and opens the cinematic in it, as its form manager does; again
    /// after it was hidden as well.</summary>
    public static void Replay(string[] args)
    {
        // UICanvas is found as an active root. Transform.Find also returns inactive children, so
        // the window is reached even after it was hidden.
        IntroOutroUIController controller = GameObject.Find("UICanvas").transform.Find("IntroOutroWindow").GetComponent<IntroOutroUIController>();
        controller.Show();
        EventData e = new EventData("OnOpenFormNeededEvent");
        // With no word given, the cinematic opens with "intro".
        e.Data["parameter"] = args.Length > 0 ? args[0] : "intro";
        controller.OpenForm(e);
    }

    /// <summary>The castle's zoom.</summary>
    public static void Show(string[] args)
    {
        GameObject castle = GameObject.Find("DayCastle");
        // Only the x scale is printed, with two decimals, e.g. "castle scale=1.25".
        if (castle != null) System.Console.WriteLine("castle scale=" + castle.transform.localScale.x.ToString("0.00"));
    }
}
