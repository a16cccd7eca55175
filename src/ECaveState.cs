/// <summary>
/// How far the player is with the level's secret cave.
/// </summary>
public enum ECaveState
{
    NotVisited,
    Visited,
    Completed
}
