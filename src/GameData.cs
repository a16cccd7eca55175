/*
 * Reads the game's fixed tables once, in the constructor, from five XML resources: levels,
 * upgrades, dialogs, intro/outro cinematics and trophies. Load turns a resource name into its root
 * element, and the constructor walks that element's children into the public lists and
 * dictionaries. GetInventoryItemFromString maps an item name to ItemType without touching the
 * loaded data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's fixed data, read from the XML files under Resources/Data.
/// </summary>
public class GameData
{
    /// <summary>
    /// GetInventoryItemFromString parses names against these members case-sensitively, so item
    /// strings must match them exactly.
    /// </summary>
    public enum ItemType
    {
        None,
        Insta_bomb,
        Insta_fire,
        Insta_tornado,
        OB_doorkey,
        treasure_map,
        triangle_gem,
        diamond_gem,
        circle_gem,
        oval_gem
    }

    public enum PowerUpType
    {
        None
    }

    // Per level, indexed by level number - 1.
    public List<string> LevelNames = new List<string>();
    /// <summary>
    /// Moves and Scores are filled in step with LevelNames, so one index gives a level's name,
    /// moves and score. A level missing either attribute throws when cast to int.
    /// </summary>
    public List<int> Moves = new List<int>();
    public List<int> Scores = new List<int>();

    public List<string> UpgradesList = new List<string>();
    /// <summary>
    /// A repeated upgrade name appears twice in UpgradesList, while UpgradesPrices keeps the later
    /// price.
    /// </summary>
    public Dictionary<string, int> UpgradesPrices = new Dictionary<string, int>();

    public Dictionary<string, DialogsData> XMLdialogsData = new Dictionary<string, DialogsData>();
    public Dictionary<string, List<float>> XMLIntroOutroData = new Dictionary<string, List<float>>();
    public Dictionary<ETrophyType, TrophyData> XMLtrophiesData = new Dictionary<ETrophyType, TrophyData>();

    public GameData()
    {
        foreach (XElement level in Load("levels").Elements("level"))
        {
            LevelNames.Add((string)level.Attribute("name"));
            Moves.Add((int)level.Attribute("moves"));
            Scores.Add((int)level.Attribute("score"));
        }

        foreach (XElement upgrade in Load("upgrades").Elements("upgrade"))
        {
            string name = (string)upgrade.Attribute("name");
            UpgradesList.Add(name);
            UpgradesPrices[name] = (int)upgrade.Attribute("price");
        }

        foreach (XElement dialog in Load("dialogs").Elements("dialog"))
        {
            DialogsData data = new DialogsData();
            foreach (XElement speech in dialog.Elements("speech"))
            {
                data.Speeches.Add(new Speech((string)speech.Attribute("speaker"), (string)speech.Attribute("text"), (string)speech.Attribute("bubbleSize")));
            }
            // A repeated dialog name replaces the earlier dialog's speeches.
            XMLdialogsData[(string)dialog.Attribute("name")] = data;
        }

        foreach (XElement cinematic in Load("introoutro").Elements("cinematic"))
        {
            List<float> waits = new List<float>();
            foreach (XElement wait in cinematic.Elements("wait"))
            {
                // The invariant culture makes "0.5" parse the same on machines whose locale uses a
                // decimal comma.
                waits.Add(float.Parse(wait.Value, CultureInfo.InvariantCulture));
            }
            XMLIntroOutroData[(string)cinematic.Attribute("name")] = waits;
        }

        foreach (XElement trophy in Load("trophies").Elements("trophy"))
        {
            // An unknown type name throws ArgumentException, and a repeated type keeps the later
            // param.
            ETrophyType type = (ETrophyType)Enum.Parse(typeof(ETrophyType), (string)trophy.Attribute("type"));
            XMLtrophiesData[type] = new TrophyData(type, (int)trophy.Attribute("param"));
        }
    }

    private static XElement Load(string file)
    {
        TextAsset asset = Resources.Load<TextAsset>("Data/" + file);
        return XDocument.Parse(asset.text).Root;
    }

    public static ItemType GetInventoryItemFromString(string item)
    {
        return (ItemType)Enum.Parse(typeof(ItemType), item);
    }
}
