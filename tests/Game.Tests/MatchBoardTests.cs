/*
 * Drives the match board through its screen helper and checks swaps, runs, falls and refills,
 * winning and losing a level, the cave area, tutorials, saving and a trophy. Open opens a board,
 * recolours its plain chips with the fixed Fill pattern and adds a Recorder strategy. The Recorder
 * logs each OnMatch call as its refresh type and sorted cell list. Swaps are made as two cell
 * clicks through BoardScreen.Cell, and game time is advanced with Wait or WaitFor. The constructor
 * subscribes the shared Events list to four static EventManager events, and Dispose removes those
 * handlers before the base teardown, so later tests do not collect this class's events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchBoardTests : GameTest, IDisposable
{
    public MatchBoardTests()
    {
        // Events.Add goes on static events, so it stays subscribed across tests unless Dispose
        // removes it. Raised searches this list.
        EventManager.OnOpenFormNeededEvent += Events.Add;
        EventManager.OnObstacleItemSaveLoadEvent += Events.Add;
        EventManager.OnShowLevelTilesClearedNotify += Events.Add;
        EventManager.OnChangeBoardUIEvent += Events.Add;
    }

    /// <summary>
    /// The method only hides the base Dispose with new, but IDisposable is listed again on the
    /// class, so calls through the interface land here. The handlers are removed first, then the
    /// base teardown runs.
    /// </summary>
    public new void Dispose()
    {
        EventManager.OnOpenFormNeededEvent -= Events.Add;
        EventManager.OnObstacleItemSaveLoadEvent -= Events.Add;
        EventManager.OnShowLevelTilesClearedNotify -= Events.Add;
        EventManager.OnChangeBoardUIEvent -= Events.Add;
        base.Dispose();
    }

    /// <summary>Records the board's matches, as a strategy of its own.</summary>
    private class Recorder : IBoardStrategy
    {
        /// <summary>
        /// Holds one entry per OnMatch call, in call order, formatted as "RefreshType:x,y x,y" with
        /// the cells ordered by Cells.
        /// </summary>
        public readonly List<string> Matches = new List<string>();
        public void OnInit(MatchBoard board) { }
        public void OnUnInit() { }
        public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> cells) { Matches.Add(type + ":" + Cells(cells)); }
        public void Update(MatchBoard board, float dt) { }
        public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos pos) { }
    }

    private static MatchBoard Board
    {
        // Read on every access rather than stored, so after Host.Reset and a new BoardScreen.Open
        // it returns the new board.
        get { return BoardScreen.Board; }
    }

    private static Recorder Open(params string[] args)
    {
        // The args pick the level, as in Open("level", "3"); with none the default board opens.
        // The recorder is added only after the recolouring, so it logs only matches made from then
        // on.
        BoardScreen.Open(Args(args));
        Fill();
        var recorder = new Recorder();
        Board.AddBoardStrategy(recorder);
        return recorder;
    }

    /// <summary>Colours the plain chips in pairs along the rows, one colour on each row down: no run,
    /// and swaps that make one ((4,y) with (4,y-1) runs row y's cells 2-4).</summary>
    private static void Fill()
    {
        // x / 2 is integer division, so columns pair up. On row 3, columns 2-3 get (1+3)%5 = 4 and
        // columns 4-5 get (2+3)%5 = 0. Cell (4,2) gets (2+2)%5 = 4, so swapping it into (4,3) puts
        // three 4s on row 3 at columns 2-4.
        Colour((x, y) => (x / 2 + y) % 5);
    }

    /// <summary>Gives each plain chip the colour of its column and row.</summary>
    private static void Colour(Func<int, int, int> colour)
    {
        // Only cells with an area index of 0 or more and a chip type strictly between CT_TopLeft
        // and CT_HyperCube are recoloured; other cells keep their chip. The filter depends on the
        // declaration order of ChipType.
        foreach (Cell cell in AllCells().Where(c => c.AreaIndex >= 0 && c.ChipType > ChipType.CT_TopLeft && c.ChipType < ChipType.CT_HyperCube))
        {
            Set(cell.BoardPos.x, cell.BoardPos.y, colour(cell.BoardPos.x, cell.BoardPos.y));
        }
    }

    /// <summary>Clears the level's tiles but the one at (4,3), as matches would have.</summary>
    private static void ClearTilesButOne()
    {
        foreach (Cell cell in AllCells().Where(c => c.TileType == TileType.TT_LevelTile && !(c.BoardPos.x == 4 && c.BoardPos.y == 3)))
        {
            cell.TileType = TileType.TT_None;
            // The shown tile object is refreshed after each change, so the board's display agrees
            // with the new TT_None.
            cell.UpdateTileObject();
        }
    }

    private static void WaitFor(Func<bool> done)
    {
        // Steps one frame at a time and gives up after 300 frames without failing. A timeout shows
        // up only through the caller's next assert.
        for (int i = 0; i < 300 && !done(); i++) Wait(Program.FRAME);
    }

    private bool Raised(string name, string key, object value)
    {
        // Values are compared with object.Equals, so a boxed int or enum matches an equal value
        // passed in.
        return Events.Any(e => e.Name == name && e.Data.ContainsKey(key) && Equals(e.Data[key], value));
    }

    private static IEnumerable<Cell> AllCells()
    {
        // Yields the Cell component of each direct child of the map object, in transform order.
        // Grid relies on that fixed order to compare whole boards.
        return Board.MapData.MapObject.transform.Cast<Transform>().Select(t => t.GetComponent<Cell>());
    }

    private static void Set(int x, int y, int colour)
    {
        Cell cell = Board.GetCell(x, y);
        // The colour is an offset from CT_Red, so 0-4 select CT_Red and the four chip types
        // declared after it; Fill's 4 is CT_Purple. UpdateChipObject refreshes what the cell
        // shows.
        cell.ChipType = ChipType.CT_Red + colour;
        cell.UpdateChipObject();
    }

    private static void Swap(int x1, int y1, int x2, int y2)
    {
        // A swap is two clicks: the first selects (x1,y1) and the second, on a neighbour, asks for
        // the swap. A second click on a cell that is not a neighbour only moves the selection.
        BoardScreen.Cell(new[] { x1.ToString(), y1.ToString() });
        BoardScreen.Cell(new[] { x2.ToString(), y2.ToString() });
    }

    private static string Cells(IEnumerable<Cell> cells)
    {
        // Positions are sorted as strings, so "10,2" would sort before "2,3"; the expected strings
        // in these tests follow that order.
        return string.Join(" ", cells.Select(c => c.BoardPos.x + "," + c.BoardPos.y).OrderBy(s => s));
    }

    private static string Runs(bool withLocked)
    {
        var cells = new List<Cell>();
        // withLocked decides whether locked chips count. With false, a locked chip breaks its run;
        // with true, it is counted like any other.
        Board.MatchCore.GetMachedCells(Board, cells, withLocked);
        return Cells(cells);
    }

    [Fact]
    public void SwapMatchesARowClearsItsTileAndTheColumnsFallAndRefill()
    {
        Recorder recorder = Open();
        // Fill leaves no run, so an empty list proves that the board starts settled.
        Assert.Equal("", Runs(true));
        // (4,1) is two rows above the swapped cells. Once (4,3) leaves in the row-3 run, the
        // column drops one place and this chip should land at (4,2).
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
        // One move is taken from the 20 that the menu test reads at the start.
        Assert.Equal(19, Game.Player.MatchBoardData.MoveCount);
        // A zero FallCount means that no fall is still in progress 3 s after the swap.
        Assert.Equal(0, FallCellAction.FallCount);
        // After the refill, no cell is left locked or holding AvailableForPlacement.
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
        // Under Fill, (4,2) and (5,2) are already colour (2+2)%5 = 4, so setting (6,2), which was
        // (3+2)%5 = 0, to 4 completes a row of three.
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
        // Under Fill, (7,1) is colour (3+1)%5 = 4 and (7,2) is (3+2)%5 = 0. Swapping them makes no
        // run, so the chips swap back.
        Swap(7, 1, 7, 2);
        Wait(0.2f);
        // Partway through, the chip is locked while it travels.
        Assert.True(Board.GetCell(7, 1).Locked);
        Wait(0.5f);
        Assert.Equal(ChipType.CT_Purple, Board.GetCell(7, 1).ChipType);
        Assert.Equal(ChipType.CT_Red, Board.GetCell(7, 2).ChipType);
        // A swap that goes back takes no move, so the count stays at its starting 20.
        Assert.Equal(20, Game.Player.MatchBoardData.MoveCount);
        Assert.Empty(recorder.Matches);

        // A run that a swap completes while a swap going back holds one of its chips is matched
        // once that chip is back.
        Swap(4, 3, 4, 2);
        Swap(2, 3, 2, 4);
        Wait(3f);
        // This run is recorded as RT_Normal, while the direct swap in the first test records
        // RT_Humman.
        Assert.Equal("RT_Normal:2,3 3,3 4,3", recorder.Matches[0]);
        Assert.Equal("", Runs(true));

        BoardScreen.Cell(new[] { "1", "1" });
        Assert.Equal("1,1", Cells(new[] { Board.GetSelectCell() }));
        // (5,5) is not next to (1,1), so the second click selects it instead of swapping.
        BoardScreen.Cell(new[] { "5", "5" });
        Assert.Equal("5,5", Cells(new[] { Board.GetSelectCell() }));
        // A mouse down with 1 as its second argument clears the selection.
        Board.MouseState.MouseDown(Vector2.zero, 1);
        Assert.Null(Board.GetSelectCell());
    }

    [Fact]
    public void ClearingTheLastLevelTileBlowsTheBombFirstThenWinsTheLevel()
    {
        Open();
        // A SavedLevel of 1 marks a level in progress; after the win it must be -1.
        Game.Player.SavedLevel = 1;
        // Only (4,3) keeps a level tile, so the row-3 run made by the swap clears the last one.
        ClearTilesButOne();
        Swap(4, 3, 4, 2);
        // Stops at the first state other than GBS_Play, which should be the bomb phase that comes
        // before the win.
        WaitFor(() => Board.BoardState != GameBoardState.GBS_Play);

        Assert.Equal(GameBoardState.GBS_BlowingAllBeforeFinish, Board.BoardState);
        Assert.Equal(ChipType.CT_Bomb, Board.GetCell(7, 7).ChipType);
        Assert.True(Game.Player.LastLevelWinTrigger);
        Wait(3f);
        Assert.Equal(GameBoardState.GBS_Win, Board.BoardState);
        Assert.NotEqual(ChipType.CT_Bomb, Board.GetCell(7, 7).ChipType);
        // The next level, 2, is held in memory and also in the settings loaded back from storage.
        Assert.Equal(2, Game.Player.CurrentLevelNumber);
        Assert.Equal(2, Settings.Load(Game.GameData).User.CurrentLevelNumber);
        Assert.Equal(-1, Game.Player.SavedLevel);
    }

    [Fact]
    public void RelaxedModeTakesNoMoveAndALevelOutOfMovesIsLost()
    {
        Open();
        Game.Player.SavedLevel = 1;
        // With a single move left, relaxed mode keeps the count at 1. Without relaxed mode, the
        // same swap drops it to 0 and the level is lost.
        Game.Player.MatchBoardData.MoveCount = 1;
        Game.Player.RelaxedMode = true;
        Swap(4, 3, 4, 2);
        Wait(3f);
        Assert.Equal(1, Game.Player.MatchBoardData.MoveCount);
        Assert.Equal(GameBoardState.GBS_Play, Board.BoardState);

        Game.Player.RelaxedMode = false;
        // Fill runs again because the first swap's run and refill changed the colours.
        Fill();
        Swap(4, 3, 4, 2);
        // The moves text already reads 0 right after the swap, before the board settles.
        Assert.Equal("0", GameObject.Find("MovesText").GetComponent<Text>().text);
        WaitFor(() => Board.BoardState != GameBoardState.GBS_Play);
        Assert.Equal(GameBoardState.GBS_Failed, Board.BoardState);
        // SavedLevel is still 1 when the level fails and becomes -1 a second later, while the
        // current level stays 1.
        Assert.Equal(1, Game.Player.SavedLevel);
        Wait(1f);
        Assert.Equal(-1, Game.Player.SavedLevel);
        Assert.Equal(1, Game.Player.CurrentLevelNumber);
    }

    [Fact]
    public void AnUnfinishedCaveHoldsTheWinBackUntilItIsCompleted()
    {
        Open();
        // A cave that has not been visited holds the board at GBS_LevelTilesCleared instead of
        // winning.
        Board.MatchBoardData.BadgeStatistic.CaveState = ECaveState.NotVisited;
        ClearTilesButOne();
        Set(7, 7, 0);
        Swap(4, 3, 4, 2);
        Wait(4f);
        Assert.Equal(GameBoardState.GBS_LevelTilesCleared, Board.BoardState);
        Assert.False(Game.Player.LastLevelWinTrigger);

        Board.MatchBoardData.BadgeStatistic.CaveState = ECaveState.Completed;
        // After the cave is marked completed, this call moves the board straight to GBS_Win.
        Board.UpdateBoardStatistic();
        Assert.Equal(GameBoardState.GBS_Win, Board.BoardState);
        Wait(1f);
        Assert.Equal(2, Game.Player.CurrentLevelNumber);
    }

    [Fact]
    public void TheCheatMakesTheOnlyMatchingSwapAndAStuckBoardIsReshuffledOnceTheTilesAreCleared()
    {
        Open();
        // Diagonal colours leave no swap that would match; (3,1) changed leaves one, (1,1)-(1,2).
        Colour((x, y) => (x + y) % 5);
        Set(3, 1, 3);
        // The cheat makes that one matching swap, which costs a move: 20 becomes 19.
        Board.MatchOnCheat();
        Assert.Equal(19, Board.MatchBoardData.MoveCount);

        Wait(3f);
        // The diagonal colouring is laid again so that no swap matches. Grid records this stuck
        // board.
        Colour((x, y) => (x + y) % 5);
        string stuck = Grid();
        // Setting the state by hand triggers the reshuffle, and the grid differs within 0.1 s.
        Board.BoardState = GameBoardState.GBS_LevelTilesCleared;
        Wait(0.1f);
        Assert.NotEqual(stuck, Grid());
    }

    [Fact]
    public void TheCaveKeepsTheCameraHidesFromTheSuperMapAndTakesNoMove()
    {
        Open("level", "3");
        Vector3 camera = Camera.main.transform.position;
        // Each GoToNextArea is followed by a wait for the camera to move; after two of them the
        // active area is the cave.
        Board.GoToNextArea();
        Wait(1.2f);
        Board.GoToNextArea();
        Wait(1f);
        Assert.Equal(BoardType.Cave, Board.MatchBoardData.ActiveAreaData.BoardType);
        Assert.NotEqual(camera, Camera.main.transform.position);
        camera = Camera.main.transform.position;
        Assert.False(GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>().enabled);
        // Cells in the cave area are on the cave map layer; (4,12) is in the cave and (4,3) is
        // not.
        Assert.Equal(Consts.CAVE_MAP_LAYER, Board.GetCell(4, 12).gameObject.layer);
        Assert.NotEqual(Consts.CAVE_MAP_LAYER, Board.GetCell(4, 3).gameObject.layer);

        Fill();
        // This has the same shape as the (4,3)-(4,2) swap: (4,11) has colour (2+11)%5 = 3, and
        // moving it into row 12 meets (2,12) and (3,12), both (1+12)%5 = 3.
        Swap(4, 12, 4, 11);
        Wait(3f);
        Assert.Equal(camera, Camera.main.transform.position);
        // The main move count is unchanged at 30; the move is counted in MovesUsedCave instead.
        Assert.Equal(30, Board.MatchBoardData.MoveCount);
        Assert.Equal(1, Board.MatchBoardData.MovesUsedCave);
    }

    [Fact]
    public void AClearedAreaIsNotedAndTheCameraMovesOnToTheNext()
    {
        Open("level", "3");
        // With (5,5)'s tile removed by hand, the swap's run finishes the tiles of the first area,
        // as the BoardCleared notice then shows.
        Board.GetCell(5, 5).TileType = TileType.TT_None;
        Swap(4, 3, 4, 2);
        Wait(3f);
        Assert.True(Raised("OnShowLevelTilesClearedNotify", "Type", ClearedTilesNotification.NotifyType.BoardCleared));
        Assert.Equal(GameBoardState.GBS_Play, Board.BoardState);

        // Next, called with null, moves on to area 1. The camera ends over (12,4) to two decimal
        // places, and the active rect moves from the first area's (0,0,8,8) to (8,0,16,8).
        BoardScreen.Next(null);
        Assert.True(Raised("OnChangeBoardUIEvent", "areaIndex", 1));
        Wait(1.2f);
        Assert.Equal(Board.GetCell(12, 4).transform.position.x, Camera.main.transform.position.x, 2);
        Assert.Equal(new Vector4(8f, 0f, 16f, 8f), Board.ActiveRect);
    }

    [Fact]
    public void ATutorialDueAtItsLevelAndMovesIsAskedForAndShowsItsArrowOnTheSignal()
    {
        Open("level", "2");
        // The last tutorial check comes 10 s in; two swaps on level 2 then ask for the fog's one.
        Wait(9.5f);
        // Each of these swaps makes no run and goes back, but it still counts toward the tutorial.
        Swap(7, 1, 7, 2);
        Wait(0.5f);
        Swap(7, 1, 7, 2);
        Wait(0.5f);
        Assert.True(Raised("OnOpenFormNeededEvent", "id", "48"));

        // A signal with arrow_to 48 puts an arrow_at_fog child on (2,2). Closing tutorial 48
        // removes that child within 1 s.
        var signal = new EventData("OnTutorSignalEvent");
        signal.Data["id"] = -42;
        signal.Data["arrow_to"] = "48";
        Game.EventManager.CallOnTutorSignalEvent(signal);
        Assert.True(Board.GetCell(2, 2).transform.Find("arrow_at_fog").gameObject.activeSelf);
        var close = new EventData("OnCloseTutorClickedEvent");
        close.Data["id"] = "48";
        Game.EventManager.CallOnCloseTutorClickedEvent(close);
        Wait(1f);
        Assert.Null(Board.GetCell(2, 2).transform.Find("arrow_at_fog"));

        // An argument of 1 adds a tutor_8_effect child to (4,4), and 0 removes it.
        Board.ShowHintForTutor8(1);
        Assert.NotNull(Board.GetCell(4, 4).transform.Find("tutor_8_effect"));
        Board.ShowHintForTutor8(0);
        Wait(0.1f);
        Assert.Null(Board.GetCell(4, 4).transform.Find("tutor_8_effect"));
    }

    [Fact]
    public void TheMenuFollowsTheMovesAndASavedLevelResumesWithItsGridAndItems()
    {
        Open();
        Game.Player.Gold = 7;
        // Refreshes the counters so that the gold set just before is shown.
        Board.TryInitResourcesCounter(null);
        Assert.Equal("20", GameObject.Find("MovesText").GetComponent<Text>().text);
        Assert.Equal("7", GameObject.Find("GoldText").GetComponent<Text>().text);
        Swap(4, 3, 4, 2);
        // The moves text drops as soon as the swap is made, before the run is resolved.
        Assert.Equal("19", GameObject.Find("MovesText").GetComponent<Text>().text);
        Wait(2f);
        // The item is added to the dock and then announced as collected, in the same order a board
        // uses.
        DockScreen.Add(new[] { "Insta_fire" });
        var collected = new EventData("OnObstacleItemCollectedEvent");
        collected.Data["itemName"] = "Insta_fire";
        collected.Data["x"] = 0f;
        collected.Data["y"] = 0f;
        Game.EventManager.CallOnObstacleItemCollectedEvent(collected);
        // The grid is captured after the refill so that the reloaded board can be compared cell by
        // cell.
        string grid = Grid();

        Board.SaveCurrentLevel();
        Assert.True(Raised("OnObstacleItemSaveLoadEvent", "Save", true));
        Host.Reset();
        BoardScreen.Open(Args());
        Assert.True(Raised("OnObstacleItemSaveLoadEvent", "Load", true));
        // The saved level reopens on its first area, with the same moves, grid and collected item.
        Assert.Equal(new Vector4(0f, 0f, 8f, 8f), Board.ActiveRect);
        Assert.Equal(19, Board.MatchBoardData.MoveCount);
        Assert.Equal(grid, Grid());
        Assert.Equal(1, Game.Player.GetObstcleItemsCount(GameData.ItemType.Insta_fire));
        Assert.NotNull(GameObject.Find("ObstacleSlot_Insta_fire"));
    }

    private static string Grid()
    {
        // Gives one chip/tile/cell token per cell in AllCells order, so two boards compare equal
        // only when every cell matches at the same place.
        return string.Join(" ", AllCells().Select(c => c.ChipType + "/" + c.TileType + "/" + c.CellType));
    }

    [Fact]
    public void ThreeMatchesWithinFiveSecondsWinTheTrophy()
    {
        Open();
        // Fill resets the colours each round so that the same swap makes a run every time. Three
        // swaps 1.5 s apart fit inside 5 s (4.5 s in all).
        for (int i = 0; i < 3; i++)
        {
            Assert.False(Game.Player.TrophiesItems[ETrophyType.MakeXMatchesIn5Seconds].Completed);
            Fill();
            Swap(4, 3, 4, 2);
            Wait(1.5f);
        }
        Assert.True(Game.Player.TrophiesItems[ETrophyType.MakeXMatchesIn5Seconds].Completed);
    }
}
