/// <summary>
/// Where the board is in the level's life.
/// </summary>
public enum GameBoardState
{
    GBS_StartLevelAnimation,
    GBS_Play,
    GBS_LevelTilesCleared,
    GBS_BlowingAllBeforeFinish,
    GBS_Win,
    GBS_Failed,
    GBS_Unloading
}
