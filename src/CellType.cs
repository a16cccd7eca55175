/// <summary>
/// The kind of a board cell.
/// </summary>
public enum CellType
{
    CT_Normal,
    CT_Obstacle,
    CT_Fog,
    CT_SpiderWeb,
    CT_GemBlocker,
    CT_IronBars,
    CT_SecretCaveEntrance
}
