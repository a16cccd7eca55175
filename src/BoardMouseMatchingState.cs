using UnityEngine;

/// <summary>
/// Matching play: button 0 swaps the chip under the point with the selected neighbour, or else
/// selects it; button 1 drops the selection.
/// </summary>
public class BoardMouseMatchingState : BoardMouseStateBase
{
    public BoardMouseMatchingState(MatchBoard board) : base(board)
    {
    }

    public override void MouseDown(Vector2 point, int button)
    {
        if (button == 1)
        {
            Board.SetSelectCell(null);
            return;
        }
        Cell cell = Board.GetCellOnPoint(point);
        Cell selected = Board.GetSelectCell();
        if (selected == null || !Board.SwapCell(selected, cell))
        {
            Board.SetSelectCell(cell);
        }
    }
}
