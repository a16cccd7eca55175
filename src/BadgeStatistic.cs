using UnityEngine;

/// <summary>
/// The level tiles of an area, total and cleared, and its goals: Badge and AllCleared once no level
/// tile and no fog is left. The Triggered flags tell the board what a count with trigger found
/// new; the board clears them. The level's own statistic also keeps the cave's state and whether
/// the level is over.
/// </summary>
public class BadgeStatistic
{
    public int TotalLevelTiles;
    public int ClearedLevelTiles;
    public bool Badge;
    public bool AllCleared;
    public bool TriggeredBadge;
    public bool TriggeredLevelTilesCleared;
    public ECaveState CaveState;
    public bool Finished;

    private readonly int _areaIndex;

    public BadgeStatistic(int areaIndex)
    {
        _areaIndex = areaIndex;
    }

    /// <summary>
    /// Counts the area's level tiles left; the first count gives the total.
    /// </summary>
    public void CheckBadge(MatchBoard board, bool trigger)
    {
        int left = 0;
        bool fog = false;
        for (int y = 0; y < board.BoardSize.y; y++)
        {
            for (int x = 0; x < board.BoardSize.x; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell.AreaIndex == _areaIndex)
                {
                    left += cell.TileType == TileType.TT_LevelTile ? 1 : 0;
                    fog |= cell.CellType == CellType.CT_Fog;
                }
            }
        }
        TotalLevelTiles = Mathf.Max(TotalLevelTiles, left);
        if (trigger && TotalLevelTiles - left > ClearedLevelTiles)
        {
            TriggeredLevelTilesCleared = true;
        }
        ClearedLevelTiles = TotalLevelTiles - left;
        bool cleared = left == 0 && !fog;
        if (trigger && cleared && !Badge)
        {
            TriggeredBadge = true;
        }
        Badge = cleared;
        AllCleared = cleared;
    }

    public bool ContainsLevelTile()
    {
        return ClearedLevelTiles < TotalLevelTiles;
    }
}
