using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchBoardTests : GameTest
{
    /// <summary>Records the board's matches, as a strategy of its own.</summary>
    private class Recorder : IBoardStrategy
    {
        public readonly List<string> Matches = new List<string>();
        public void OnInit(MatchBoard board) { }
        public void OnUnInit() { }
        public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> cells) { Matches.Add(type + ":" + Cells(cells)); }
        public void Update(MatchBoard board, float dt) { }
        public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos pos) { }
    }

    private static MatchBoard Board
    {
        get { return BoardScreen.Board; }
    }

    /// <summary>Opens the board, then colours its plain chips in pairs along the rows, one colour on
    /// each row down: no run, and swaps that make one ((4,y) with (4,y-1) runs row y's cells 2-4).</summary>
    private static Recorder Open(params string[] args)
    {
        BoardScreen.Open(Args(args));
        foreach (Cell cell in AllCells().Where(c => c.AreaIndex >= 0 && c.ChipType > ChipType.CT_TopLeft && c.ChipType < ChipType.CT_HyperCube))
        {
            Set(cell.BoardPos.x, cell.BoardPos.y, (cell.BoardPos.x / 2 + cell.BoardPos.y) % 5);
        }
        var recorder = new Recorder();
        Board.AddBoardStrategy(recorder);
        return recorder;
    }

    private static IEnumerable<Cell> AllCells()
    {
        return Board.MapData.MapObject.transform.Cast<Transform>().Select(t => t.GetComponent<Cell>());
    }

    private static void Set(int x, int y, int colour)
    {
        Cell cell = Board.GetCell(x, y);
        cell.ChipType = ChipType.CT_Red + colour;
        cell.UpdateChipObject();
    }

    private static void Swap(int x1, int y1, int x2, int y2)
    {
        BoardScreen.Cell(new[] { x1.ToString(), y1.ToString() });
        BoardScreen.Cell(new[] { x2.ToString(), y2.ToString() });
    }

    private static string Cells(IEnumerable<Cell> cells)
    {
        return string.Join(" ", cells.Select(c => c.BoardPos.x + "," + c.BoardPos.y).OrderBy(s => s));
    }

    private static string Runs(bool withLocked)
    {
        var cells = new List<Cell>();
        Board.MatchCore.GetMachedCells(Board, cells, withLocked);
        return Cells(cells);
    }

    [Fact]
    public void SwapMatchesARowClearsItsTileAndTheColumnsFallAndRefill()
    {
        Recorder recorder = Open();
        Assert.Equal("", Runs(true));
        ChipType above = Board.GetCell(4, 1).ChipType;

        Swap(4, 3, 4, 2);
        Wait(0.25f);
        // Matched: the chips above have come down a place.
        Assert.Equal(above, Board.GetCell(4, 2).ChipType);
        Wait(3f);

        // The purple run over the level tile (4,3) goes; the yellows and blues falling into rows 3
        // and 2 run in turn.
        Assert.Equal("RT_Humman:2,3 3,3 4,3", recorder.Matches[0]);
        Assert.Equal("RT_Normal:1,2 1,3 2,2 2,3 3,2 3,3", recorder.Matches[1]);
        Assert.Equal(TileType.TT_None, Board.GetCell(4, 3).TileType);
        Assert.Equal(TileType.TT_LevelTile, Board.GetCell(4, 4).TileType);
        Assert.Equal(19, Game.Player.MatchBoardData.MoveCount);
        Assert.Equal(0, FallCellAction.FallCount);
        Assert.DoesNotContain(AllCells(), c => c.Locked || c.ChipType == ChipType.AvailableForPlacement);
        Assert.Equal("", Runs(true));
    }

    [Fact]
    public void RunsOfThreeOrMoreInRowsAndColumnsMatchAndNoneIsLeftAtTheStart()
    {
        Open();
        // A column of four purples, and a purple pair made a row of three; pairs alone do not match.
        for (int y = 4; y <= 7; y++) Set(1, y, 4);
        Set(6, 2, 4);
        Assert.Equal("1,4 1,5 1,6 1,7 4,2 5,2 6,2", Runs(false));
        // A chip on the move breaks its run, unless it is counted too.
        Board.GetCell(6, 2).Locked = true;
        Assert.Equal("1,4 1,5 1,6 1,7", Runs(false));
        Assert.Equal("1,4 1,5 1,6 1,7 4,2 5,2 6,2", Runs(true));
        Host.Reset();

        // Level 2's own red row and blue column lose their third chip at the start.
        BoardScreen.Open(Args("level", "2"));
        Assert.Equal("", Runs(true));
        Assert.NotEqual(ChipType.CT_Red, Board.GetCell(3, 3).ChipType);
        Assert.NotEqual(ChipType.CT_Blue, Board.GetCell(1, 7).ChipType);
    }

    [Fact]
    public void ASwapThatMakesNoRunGoesBackFreeAndAFarClickMovesTheSelection()
    {
        Recorder recorder = Open();
        Swap(7, 1, 7, 2);
        Wait(0.2f);
        Assert.True(Board.GetCell(7, 1).Locked);
        Wait(0.5f);
        Assert.Equal(ChipType.CT_Purple, Board.GetCell(7, 1).ChipType);
        Assert.Equal(ChipType.CT_Red, Board.GetCell(7, 2).ChipType);
        Assert.Equal(20, Game.Player.MatchBoardData.MoveCount);
        Assert.Empty(recorder.Matches);

        BoardScreen.Cell(new[] { "1", "1" });
        Assert.Equal("1,1", Cells(new[] { Board.GetSelectCell() }));
        BoardScreen.Cell(new[] { "5", "5" });
        Assert.Equal("5,5", Cells(new[] { Board.GetSelectCell() }));
        Board.MouseState.MouseDown(Vector2.zero, 1);
        Assert.Null(Board.GetSelectCell());
    }
}
