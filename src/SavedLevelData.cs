using System.Collections.Generic;

/// <summary>
/// What a saved level keeps beside its number: the items collected so far.
/// </summary>
public class SavedLevelData
{
    public List<string> CollectedOBItems = new List<string>();
    public List<GameData.ItemType> CollectedGemBlockerItems = new List<GameData.ItemType>();
}
