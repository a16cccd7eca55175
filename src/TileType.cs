/// <summary>
/// The tile under a cell's chip: a level tile is cleared by a match on it.
/// </summary>
public enum TileType
{
    TT_None,
    TT_LevelTile
}
