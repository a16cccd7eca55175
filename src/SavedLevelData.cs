using System.Collections.Generic;

/// <summary>
/// What a saved level keeps beside its number: the items collected so far, the moves left, the
/// active area and each cell's chip, tile and cell type, row by row.
/// </summary>
public class SavedLevelData
{
    public List<string> CollectedOBItems = new List<string>();
    public List<GameData.ItemType> CollectedGemBlockerItems = new List<GameData.ItemType>();
    public int MoveCount;
    public int ActiveArea;
    public List<ChipType> Chips = new List<ChipType>();
    public List<TileType> Tiles = new List<TileType>();
    public List<CellType> CellTypes = new List<CellType>();
}
