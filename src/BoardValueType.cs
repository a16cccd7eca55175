/// <summary>
/// What the board tells its strategies through SetBoardValue.
/// </summary>
public enum BoardValueType
{
    BVT_CheckLevel,
    BVT_UnloadLevel,
    BVT_SaveLevel,
    BVT_CameraMoves,
    BVT_CameraMovesToBoard,
    BVT_CameraMovedToBoard,
    BVT_OnCellMouseEnter,
    BVT_OnCellMouseLeave,
    BVT_CascadesFinished,
    BVT_AllLevelTilesCleared,
    BVT_AllLevelStuffCleared,
    BVT_AllChipsCleared,
    BVT_OutOfMoves
}
