using System.Collections.Generic;

/// <summary>
/// The state of the level being played.
/// </summary>
public class MatchLevelData
{
    public Dictionary<int, ObstacleData> ObstaclesData = new Dictionary<int, ObstacleData>();
    public bool IsGemsWorks;

    public int Score;
    public int MoveCount;
    public int MovesUsed;
    public int MovesUsedCave;
    public int MovesUsedBattle;
    // The level's statistic: the areas' level tiles summed, the cave and whether the level is over.
    public BadgeStatistic BadgeStatistic = new BadgeStatistic(-1);
    public Dictionary<int, FieldAreaData> AreaData = new Dictionary<int, FieldAreaData>();
    public int ActiveArea;
    public int PrevArea;
    public bool AddedLastLevelTilesHint;

    public FieldAreaData ActiveAreaData
    {
        get { return AreaData[ActiveArea]; }
    }

    public void InitData(int score)
    {
        Score = score;
    }

    /// <summary>
    /// Counts every area, then sums them for the level. With trigger, the level's AllCleared is set
    /// when every area but a cave is first all cleared, and TriggeredLevelTilesCleared when level
    /// tiles were cleared since the last count.
    /// </summary>
    public void CheckBadge(MatchBoard board, bool trigger)
    {
        int total = 0;
        int cleared = 0;
        bool allCleared = true;
        foreach (FieldAreaData area in AreaData.Values)
        {
            area.BadgeStatistic.CheckBadge(board, trigger);
            total += area.BadgeStatistic.TotalLevelTiles;
            cleared += area.BadgeStatistic.ClearedLevelTiles;
            if (!area.CaveData.IsCave && !area.BadgeStatistic.AllCleared)
            {
                allCleared = false;
            }
        }
        BadgeStatistic.TotalLevelTiles = total;
        if (trigger && cleared > BadgeStatistic.ClearedLevelTiles)
        {
            BadgeStatistic.TriggeredLevelTilesCleared = true;
        }
        BadgeStatistic.ClearedLevelTiles = cleared;
        if (trigger && allCleared && !BadgeStatistic.Badge)
        {
            BadgeStatistic.AllCleared = true;
        }
        BadgeStatistic.Badge = allCleared;
    }
}
