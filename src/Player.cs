/*
 * Holds what is saved for the user, and the helpers that read and change it. Settings serializes
 * the whole object as JSON, except MatchBoardData. Settings.Load calls Init after reading, so
 * every known upgrade and trophy has an entry before lookups such as OnTrophyEvent index them.
 * Level progress runs from 1 through CurrentLevelNumber, while SavedLevel and SavedLevelData keep
 * one level's board between sessions.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// The user's saved progress and options. Settings.User is this same object.
/// </summary>
public class Player
{
    public string Name = "Player";
    public int CurrentLevelNumber = 1;

    public float MusicVolume = 1f;
    public float SoundVolume = 1f;
    public float VoiceVolume = 1f;
    public float AmbientVolume = 1f;
    public bool Tutorials = true;
    public bool ShowAnimations = true;
    public bool SkipMinigames;
    public bool RelaxedMode;

    public List<string> ShownTutorials = new List<string>();
    public int Tutor_50_level;

    public int Gold;
    public Dictionary<string, int> Upgrades = new Dictionary<string, int>();
    public int UnchainedUpgrades = 4;
    public Dictionary<ETrophyType, TrophyItem> TrophiesItems = new Dictionary<ETrophyType, TrophyItem>();
    public EIntroOutroState IntroOutroState = EIntroOutroState.None;

    /// <summary>
    /// -1 marks that no level is saved; ClearSavedLevel sets it back to -1.
    /// </summary>
    public int SavedLevel = -1;
    public SavedLevelData SavedLevelData = new SavedLevelData();
    public Dictionary<GameData.ItemType, int> ObstacleItems = new Dictionary<GameData.ItemType, int>();
    public List<GameData.ItemType> GemBlockerItems = new List<GameData.ItemType>();
    public bool LastLevelWinTrigger;

    /// <summary>
    /// Not written to settings.json; after a load it is the new MatchLevelData from this
    /// initializer.
    /// </summary>
    [JsonIgnore]
    public MatchLevelData MatchBoardData = new MatchLevelData();

    /// <summary>
    /// Gives every upgrade and trophy of the data an entry, so lookups by name never miss.
    /// </summary>
    public void Init(GameData data)
    {
        // Keeps counts already loaded and adds missing upgrades at 0; entries for names no longer
        // in the list are left in place.
        foreach (string upgrade in data.UpgradesList)
        {
            if (!Upgrades.ContainsKey(upgrade))
            {
                Upgrades[upgrade] = 0;
            }
        }
        // Covers every value of the enum, so the indexer in OnTrophyEvent finds each type after
        // Init.
        foreach (ETrophyType type in System.Enum.GetValues(typeof(ETrophyType)))
        {
            if (!TrophiesItems.ContainsKey(type))
            {
                TrophiesItems[type] = new TrophyItem();
            }
        }
    }

    public int CurrentLevelNumberGlobal
    {
        get { return CurrentLevelNumber; }
    }

    public string GetCurrentLevelName()
    {
        // CurrentLevelNumber is 1-based: level 1 reads LevelNames[0], and a number outside the
        // list fails.
        return Localer.GetText(Singleton<GameManager>.Instance.GameData.LevelNames[CurrentLevelNumber - 1]);
    }

    public bool IsTutorialShowed(string id)
    {
        return ShownTutorials.Contains(id);
    }

    public void SetTutorialShowed(string id)
    {
        // Ignores duplicates, so each id is stored at most once.
        if (!ShownTutorials.Contains(id))
        {
            ShownTutorials.Add(id);
        }
    }

    public int GetGoldCountGlobal()
    {
        return Gold;
    }

    public void RemoveGoldGlobal(int amount)
    {
        // There is no check against the balance: 30 gold minus 50 leaves -20.
        Gold -= amount;
    }

    public bool IsAllUpgraded()
    {
        // An upgrade counts only at a level above 0; an empty upgrade list gives true.
        return Singleton<GameManager>.Instance.GameData.UpgradesList.All(u => Upgrades.ContainsKey(u) && Upgrades[u] > 0);
    }

    /// <summary>
    /// Sets the trophy's value, or adds to it, and completes it once the value reaches the
    /// trophy's Param.
    /// </summary>
    public void OnTrophyEvent(ETrophyType type, int value, bool add)
    {
        // The indexer throws KeyNotFoundException for a type that Init has not added.
        TrophyItem trophy = TrophiesItems[type];
        // From a value of 3 with 2: adding gives 5, and setting gives 2.
        trophy.Value = add ? trophy.Value + value : value;

        TrophyData data;
        // A type with no trophy data never completes, and nothing here sets Completed back to
        // false.
        if (Singleton<GameManager>.Instance.GameData.XMLtrophiesData.TryGetValue(type, out data) && trophy.Value >= data.Param)
        {
            trophy.Completed = true;
        }
    }

    public void AddObstacleItem(GameData.ItemType item, bool add)
    {
        if (!ObstacleItems.ContainsKey(item))
        {
            ObstacleItems[item] = 0;
        }
        // Removing an item that is not held starts it at 0 and leaves -1.
        ObstacleItems[item] += add ? 1 : -1;
    }

    public int GetObstcleItemsCount(GameData.ItemType item)
    {
        int count;
        return ObstacleItems.TryGetValue(item, out count) ? count : 0;
    }

    public bool IsCurrentLevelSaved()
    {
        return SavedLevel == CurrentLevelNumber;
    }

    public void ClearSavedLevel()
    {
        SavedLevel = -1;
        // A fresh object, so lists from the old save are not shared.
        SavedLevelData = new SavedLevelData();
    }

    public void TryToSaveLevelProgression()
    {
        // Passes false for the server copy and writes the whole user, not only the level.
        Singleton<GameManager>.Instance.Settings.Save(false);
    }
}
