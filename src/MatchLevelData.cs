using System.Collections.Generic;

/// <summary>
/// The state of the level being played.
/// </summary>
public class MatchLevelData
{
    public Dictionary<int, ObstacleData> ObstaclesData = new Dictionary<int, ObstacleData>();
    public bool IsGemsWorks;
}
