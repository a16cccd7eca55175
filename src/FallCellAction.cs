using UnityEngine;

/// <summary>
/// A chip comes down into a cell: the cell takes the chip at once, and its object moves from where
/// the chip was while the cell is locked. FallCount counts the falls in flight; each landing asks
/// the board for a refresh.
/// </summary>
public class FallCellAction : ZAction
{
    // World units a second.
    private const float FALL_SPEED = 8f;

    public static int FallCount;

    private readonly MatchBoard _board;
    private readonly Cell _cell;
    private readonly Vector3 _offset;
    private readonly bool _counted;

    public FallCellAction(MatchBoard board, Cell from, Cell to) : this(board, to, from.transform.position - to.transform.position, true)
    {
        to.ChipType = from.ChipType;
        from.ChipType = ChipType.AvailableForPlacement;
        from.UpdateChipObject();
        to.UpdateChipObject();
    }

    protected FallCellAction(MatchBoard board, Cell cell, Vector3 offset, bool counted)
    {
        _board = board;
        _cell = cell;
        _offset = offset;
        _counted = counted;
        Duration = offset.magnitude / FALL_SPEED;
        cell.Locked = true;
        if (counted)
        {
            FallCount++;
        }
    }

    protected override void Step(float t)
    {
        _cell.ChipGameObject.transform.localPosition = _offset * (1f - t);
    }

    protected override void OnComplete()
    {
        _cell.ChipGameObject.transform.localPosition = Vector3.zero;
        Land();
        _board.SetMustRefresh(_cell.AreaIndex);
    }

    public override void Cancel()
    {
        if (!IsComplete)
        {
            Land();
        }
        base.Cancel();
    }

    private void Land()
    {
        _cell.Locked = false;
        if (_counted)
        {
            FallCount--;
        }
    }
}
