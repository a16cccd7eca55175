using UnityEngine;

/// <summary>
/// A new chip drops into a cell from offsetY above it; a fall counts in FallCount.
/// </summary>
public class NewCellAction : FallCellAction
{
    public NewCellAction(MatchBoard board, ChipType chipType, Cell cell, float offsetY, bool fall) : base(board, cell, new Vector3(0f, offsetY, 0f), fall)
    {
        cell.ChipType = chipType;
        cell.UpdateChipObject();
    }
}
