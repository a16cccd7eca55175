using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The matching rules: runs of three or more equal plain chips in a row or a column are matched;
/// matched chips go, clearing the level tiles and fog under them, the chips above fall and new ones
/// come in from the top. A glowing chip (a bomb or an amphora) blows itself and its eight
/// neighbours. All of it works on the board's active rect.
/// </summary>
public class MatchStrategy
{
    private const float BLOW_DELAY = 0.5f;

    /// <summary>
    /// At the level's start a chip drops into its cell from just above.
    /// </summary>
    public void InitChipAsFalling(MatchBoard board, Cell cell)
    {
        if (cell.IsChip())
        {
            board.AddParalelAction(new NewCellAction(board, cell.ChipType, cell, MatchConsts.NewCellOffset.y, true));
        }
    }

    public ChipType GetNextChipId(MatchBoard board, int x, int y, int areaIndex)
    {
        return (ChipType)Random.Range((int)ChipType.CT_TopLeft + 1, (int)ChipType.CT_HyperCube);
    }

    public ChipType GetRandomChipIdExcept(MatchBoard board, int areaIndex, List<ChipType> except)
    {
        List<ChipType> chips = new List<ChipType>();
        for (ChipType chip = ChipType.CT_TopLeft + 1; chip < ChipType.CT_HyperCube; chip++)
        {
            if (!except.Contains(chip))
            {
                chips.Add(chip);
            }
        }
        return chips[Random.Range(0, chips.Count)];
    }

    /// <summary>
    /// Adds the cells of the active rect that are in a run; withLocked counts chips on the move too.
    /// </summary>
    public void GetMachedCells(MatchBoard board, List<Cell> list, bool withLocked)
    {
        Vector4 rect = board.ActiveRect;
        for (int y = (int)rect.y; y <= rect.w; y++)
        {
            for (int x = (int)rect.x; x <= rect.z; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && IsInRun(board, cell, withLocked) && !list.Contains(cell))
                {
                    list.Add(cell);
                }
            }
        }
    }

    /// <summary>
    /// Adds, pair by pair, the cells of the swaps in the rect that would make a run.
    /// </summary>
    public void GetCanMatch(MatchBoard board, List<Cell> list, Vector4 rect, bool firstOnly)
    {
        for (int y = (int)rect.y; y <= rect.w; y++)
        {
            for (int x = (int)rect.x; x <= rect.z; x++)
            {
                Cell cell = board.GetCell(x, y);
                foreach (Cell other in new[] { board.GetCell(x + 1, y), board.GetCell(x, y + 1) })
                {
                    if (CanSwap(board, cell, other) && WouldMatch(board, cell, other))
                    {
                        list.Add(cell);
                        list.Add(other);
                        if (firstOnly)
                        {
                            return;
                        }
                    }
                }
            }
        }
    }

    private bool WouldMatch(MatchBoard board, Cell cell1, Cell cell2)
    {
        ChipType chipType = cell1.ChipType;
        cell1.ChipType = cell2.ChipType;
        cell2.ChipType = chipType;
        bool match = IsInRun(board, cell1, false) || IsInRun(board, cell2, false);
        cell2.ChipType = cell1.ChipType;
        cell1.ChipType = chipType;
        return match;
    }

    private bool IsInRun(MatchBoard board, Cell cell, bool withLocked)
    {
        return Count(board, cell, 1, 0, withLocked) + Count(board, cell, -1, 0, withLocked) >= 2 || Count(board, cell, 0, 1, withLocked) + Count(board, cell, 0, -1, withLocked) >= 2;
    }

    /// <summary>
    /// The chips next to the cell in one direction that are of its plain colour.
    /// </summary>
    private int Count(MatchBoard board, Cell cell, int dx, int dy, bool withLocked)
    {
        ChipType chipType = PlainChip(cell, withLocked);
        int count = 0;
        while (chipType != ChipType.None && PlainChip(board.GetCell(cell.BoardPos.x + (count + 1) * dx, cell.BoardPos.y + (count + 1) * dy), withLocked) == chipType)
        {
            count++;
        }
        return count;
    }

    private ChipType PlainChip(Cell cell, bool withLocked)
    {
        if (cell == null || cell.ChipType <= ChipType.CT_TopLeft || cell.ChipType >= ChipType.CT_HyperCube || (cell.Locked && !withLocked))
        {
            return ChipType.None;
        }
        return cell.ChipType;
    }

    public bool CanSwap(MatchBoard board, Cell cell1, Cell cell2)
    {
        return cell1 != null && cell2 != null && Mathf.Abs(cell1.BoardPos.x - cell2.BoardPos.x) + Mathf.Abs(cell1.BoardPos.y - cell2.BoardPos.y) == 1 && cell1.IsChip() && cell2.IsChip() && !cell1.Locked && !cell2.Locked;
    }

    public bool CanSelect(MatchBoard board, Cell cell)
    {
        return cell != null && cell.IsChip() && !cell.Locked;
    }

    /// <summary>
    /// Takes away the blown and matched chips (they come back in the list), then lets the columns
    /// fall and refill.
    /// </summary>
    public void CheckBoard(MatchBoard board, List<Cell> list)
    {
        foreach (Cell cell in board.JustSwapedCells.ToArray())
        {
            if (cell.Locked)
            {
                continue;
            }
            board.JustSwapedCells.Remove(cell);
            if (cell.IsGlowingChip())
            {
                for (int y = cell.BoardPos.y - 1; y <= cell.BoardPos.y + 1; y++)
                {
                    for (int x = cell.BoardPos.x - 1; x <= cell.BoardPos.x + 1; x++)
                    {
                        Cell blown = board.GetCell(x, y);
                        if (blown != null && blown.IsChip() && !blown.Locked && !list.Contains(blown))
                        {
                            list.Add(blown);
                        }
                    }
                }
            }
        }
        GetMachedCells(board, list, false);
        foreach (Cell cell in list)
        {
            cell.ChipType = ChipType.AvailableForPlacement;
            cell.UpdateChipObject();
            cell.TileType = TileType.TT_None;
            cell.UpdateTileObject();
            if (cell.CellType == CellType.CT_Fog)
            {
                cell.CellType = CellType.CT_Normal;
            }
        }
        Vector4 rect = board.ActiveRect;
        for (int x = (int)rect.x; x <= rect.z; x++)
        {
            FillColumn(board, x, (int)rect.y, (int)rect.w);
        }
    }

    /// <summary>
    /// The column's chips drop to its lowest free places, and new chips fill the rest from above. A
    /// column with a chip on the move waits until it lands.
    /// </summary>
    private void FillColumn(MatchBoard board, int x, int top, int bottom)
    {
        List<Cell> places = new List<Cell>();
        for (int y = bottom; y >= top; y--)
        {
            Cell cell = board.GetCell(x, y);
            if (cell != null && cell.AreaIndex == board.MatchBoardData.ActiveArea && (cell.IsChip() || cell.ChipType == ChipType.AvailableForPlacement))
            {
                if (cell.Locked)
                {
                    return;
                }
                places.Add(cell);
            }
        }
        int filled = 0;
        foreach (Cell cell in places)
        {
            if (cell.IsChip())
            {
                if (places[filled] != cell)
                {
                    board.AddParalelAction(new FallCellAction(board, cell, places[filled]));
                }
                filled++;
            }
        }
        float offset = (places.Count - filled) * MatchConsts.CELL_SIZE.y / 100f;
        for (int i = filled; i < places.Count; i++)
        {
            board.AddParalelAction(new NewCellAction(board, GetNextChipId(board, x, places[i].BoardPos.y, places[i].AreaIndex), places[i], offset, true));
        }
    }

    /// <summary>
    /// A still board in play (with or without level tiles left) with no swap left that would match
    /// is reshuffled.
    /// </summary>
    public void Update(MatchBoard board, float dt)
    {
        if ((board.BoardState != GameBoardState.GBS_Play && board.BoardState != GameBoardState.GBS_LevelTilesCleared) || board.PauseType != BoardPauseType.BPT_None || FallCellAction.FallCount > 0)
        {
            return;
        }
        Vector4 rect = board.ActiveRect;
        for (int y = (int)rect.y; y <= rect.w; y++)
        {
            for (int x = (int)rect.x; x <= rect.z; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.Locked)
                {
                    return;
                }
            }
        }
        List<Cell> list = new List<Cell>();
        GetCanMatch(board, list, rect, true);
        if (list.Count == 0)
        {
            board.Reshuffle();
        }
    }

    public bool IsFieldContainsBombsOrAmphoras(MatchBoard board)
    {
        return GetGlowingChips(board).Count > 0;
    }

    /// <summary>
    /// Each glowing chip left goes off a moment later, through the board's actions.
    /// </summary>
    public void BlowAllBombsBeforeFinish(MatchBoard board)
    {
        foreach (Cell cell in GetGlowingChips(board))
        {
            board.AddParalelAction(new ExecuteAction(delegate { board.BlowSpecialChip(cell); }, BLOW_DELAY));
        }
    }

    private List<Cell> GetGlowingChips(MatchBoard board)
    {
        List<Cell> list = new List<Cell>();
        Vector4 rect = board.ActiveRect;
        for (int y = (int)rect.y; y <= rect.w; y++)
        {
            for (int x = (int)rect.x; x <= rect.z; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.IsGlowingChip())
                {
                    list.Add(cell);
                }
            }
        }
        return list;
    }
}
