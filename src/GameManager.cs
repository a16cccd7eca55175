using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the game's services: the data, the settings with the player, the scene flow and the
/// event hub. Created on first use by Singleton; the user is saved when the application quits.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public GameData GameData;
    public Settings Settings;
    public GameFlow GameFlow;
    public EventManager EventManager;
    public ServerStatistic ServerStatistic;
    public Dictionary<GameData.ItemType, Sprite> ItemSprites;

    public Player Player
    {
        get { return Settings.User; }
    }

    protected override void Awake()
    {
        base.Awake();
        GameData = new GameData();
        Settings = Settings.Load(GameData);
        GameFlow = new GameFlow();
        EventManager = new EventManager();
        ServerStatistic = new ServerStatistic();

        // Item icons are art that is not part of the scripts: every item gets a blank sprite.
        ItemSprites = new Dictionary<GameData.ItemType, Sprite>();
        foreach (GameData.ItemType item in Enum.GetValues(typeof(GameData.ItemType)))
        {
            ItemSprites[item] = Sprite.Blank(item.ToString());
        }
    }

    /// <summary>
    /// Marks the tutorial shown and asks for the tutorial window; with tutorials off only a forced
    /// one opens.
    /// </summary>
    public void ShowTutorial(string id, bool force)
    {
        if (!Settings.User.Tutorials && !force)
        {
            return;
        }
        Player.SetTutorialShowed(id);

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.TUTORIAL;
        e.Data["id"] = id;
        EventManager.CallOnOpenFormNeededEvent(e);
    }

    /// <summary>
    /// The tutorial counts as shown at once, so it is asked for once however often it is due
    /// within the delay.
    /// </summary>
    public void ShowTutorialDelayed(string id, float delay, bool force)
    {
        if (Settings.User.Tutorials || force)
        {
            Player.SetTutorialShowed(id);
        }
        LeanTween.delayedCall(delay, () => ShowTutorial(id, force));
    }

    private void OnApplicationQuit()
    {
        Settings.Save(false);
    }
}
