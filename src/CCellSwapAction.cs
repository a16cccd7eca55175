using UnityEngine;

/// <summary>
/// Two neighbouring chips trade places, their cells locked meanwhile. A reverting swap goes there and
/// back and leaves the chips as they were; a real one swaps them. Both ask the board for a refresh
/// (a human one for the player's real swap), since a run may have formed while the cells were locked.
/// </summary>
public class CCellSwapAction : ZAction
{
    private const float SWAP_TIME = 0.2f;

    private readonly MatchBoard _board;
    private readonly Cell _cell1;
    private readonly Cell _cell2;
    private readonly bool _revert;
    private readonly bool _human;

    public CCellSwapAction(MatchBoard board, Cell cell1, Cell cell2, bool revert, bool human)
    {
        _board = board;
        _cell1 = cell1;
        _cell2 = cell2;
        _revert = revert;
        _human = human;
        Duration = revert ? 2f * SWAP_TIME : SWAP_TIME;
        cell1.Locked = true;
        cell2.Locked = true;
    }

    protected override void Step(float t)
    {
        // A reverting swap turns back halfway.
        float k = _revert ? 1f - Mathf.Abs(1f - 2f * t) : t;
        Vector3 p1 = _cell1.transform.position;
        Vector3 p2 = _cell2.transform.position;
        _cell1.ChipGameObject.transform.position = Vector3.Lerp(p1, p2, k);
        _cell2.ChipGameObject.transform.position = Vector3.Lerp(p2, p1, k);
    }

    protected override void OnComplete()
    {
        _cell1.Locked = false;
        _cell2.Locked = false;
        if (!_revert)
        {
            ChipType chipType = _cell1.ChipType;
            _cell1.ChipType = _cell2.ChipType;
            _cell2.ChipType = chipType;
            // A swapped glowing chip stays marked in JustSwapedCells at its new place.
            bool marked1 = _board.JustSwapedCells.Remove(_cell1);
            bool marked2 = _board.JustSwapedCells.Remove(_cell2);
            if (marked1)
            {
                _board.JustSwapedCells.Add(_cell2);
            }
            if (marked2)
            {
                _board.JustSwapedCells.Add(_cell1);
            }
        }
        _board.SetMustRefresh(_cell1.AreaIndex, _human && !_revert ? RefreshType.RT_Humman : RefreshType.RT_Normal);
        _cell1.UpdateChipObject();
        _cell2.UpdateChipObject();
    }
}
