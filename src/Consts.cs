/// <summary>
/// The game's fixed numbers: where and when each tutorial shows on the board (level, area and moves
/// made), the cell of tutorial 8's hint, and the layer of a cave's cells.
/// </summary>
public static class Consts
{
    /// <summary>
    /// Layer index for a cave's cells; Unity layers range from 0 to 31.
    /// </summary>
    public const int CAVE_MAP_LAYER = 9;

    /// <summary>
    /// The cell that tutorial 8's hint points at, as BoardPos column and row, with rows counting
    /// downwards from 0.
    /// </summary>
    public const int TUTOR_8_CELL_X = 4;
    public const int TUTOR_8_CELL_Y = 4;

    /// <summary>
    /// Not every tutorial has all three kinds of condition: tutorial 1 has only a level here, and
    /// tutorial 2 only a move count.
    /// </summary>
    public const int LEVEL_TO_SHOW_TUTOR_1 = 1;
    public const int MOVES_TO_SHOW_TUTOR_2 = 5;
    public const int LEVEL_TO_SHOW_TUTOR_3 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_4 = 4;
    public const int AREA_TO_SHOW_TUTOR_4 = 0;
    public const int MOVES_TO_SHOW_TUTOR_4 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_5 = 5;
    public const int LEVEL_TO_SHOW_TUTOR_6 = 6;
    /// <summary>
    /// One move count serves both tutorials 5 and 6, which sit on levels 5 and 6.
    /// </summary>
    public const int MOVES_TO_SHOW_TUTOR_5_AND_6 = 4;
    public const int LEVEL_TO_SHOW_TUTOR_7 = 7;
    public const int MOVES_TO_SHOW_TUTOR_7 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_8 = 8;
    public const int AREA_TO_SHOW_TUTOR_8 = 0;
    public const int LEVEL_TO_SHOW_TUTOR_10 = 10;
    /// <summary>
    /// Tutorials 10 and 18 use area 1, and every other tutorial that names an area uses area 0.
    /// </summary>
    public const int AREA_TO_SHOW_TUTOR_10 = 1;
    public const int MOVES_TO_SHOW_TUTOR_10 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_12 = 12;
    public const int AREA_TO_SHOW_TUTOR_12 = 0;
    public const int MOVES_TO_SHOW_TUTOR_12 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_13 = 13;
    public const int AREA_TO_SHOW_TUTOR_13 = 0;
    public const int MOVES_TO_SHOW_TUTOR_13 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_18 = 18;
    public const int AREA_TO_SHOW_TUTOR_18 = 1;
    public const int LEVEL_TO_SHOW_TUTOR_27 = 27;
    public const int AREA_TO_SHOW_TUTOR_27 = 0;
    public const int LEVEL_TO_SHOW_TUTOR_39 = 39;
    public const int AREA_TO_SHOW_TUTOR_39 = 0;
    public const int MOVES_TO_SHOW_TUTOR_39 = 3;
    public const int LEVEL_TO_SHOW_TUTOR_42 = 42;
    public const int AREA_TO_SHOW_TUTOR_42 = 0;
    public const int LEVEL_TO_SHOW_TUTOR_45 = 45;
    public const int AREA_TO_SHOW_TUTOR_45 = 0;
    /// <summary>
    /// Tutorial numbers are not level numbers: tutorial 48 shows on level 2, in area 0, after 2
    /// moves.
    /// </summary>
    public const int LEVEL_TO_SHOW_TUTOR_48 = 2;
    public const int AREA_TO_SHOW_TUTOR_48 = 0;
    public const int MOVES_TO_SHOW_TUTOR_48 = 2;
    public const int LEVEL_TO_SHOW_TUTOR_49 = 49;
    public const int AREA_TO_SHOW_TUTOR_49 = 0;
    public const int LEVEL_TO_SHOW_TUTOR_52 = 52;
    public const int AREA_TO_SHOW_TUTOR_52 = 0;
    public const int MOVES_TO_SHOW_TUTOR_52 = 3;
    /// <summary>
    /// Tutorial 54 has a level and an area but no move count here.
    /// </summary>
    public const int LEVEL_TO_SHOW_TUTOR_54 = 54;
    public const int AREA_TO_SHOW_TUTOR_54 = 0;
}
