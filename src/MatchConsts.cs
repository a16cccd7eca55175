using UnityEngine;

/// <summary>
/// The board's sizes: cells in pixels (a world unit is 100 pixels), areas in cells.
/// </summary>
public static class MatchConsts
{
    public static readonly Vector2 CELL_SIZE = new Vector2(80f, 80f);
    public static readonly Vector2 HALF_CELL_SIZE = new Vector2(40f, 40f);
    // An area is at most 7 by 7 cells; its rect takes in the border of cells around it.
    public static readonly Vector2 HALF_AREA_SIZE = new Vector2(4f, 4f);
    // A reshuffled chip drops in from one cell above, in world units.
    public static readonly Vector2 NewCellOffset = new Vector2(0f, 0.8f);
}
