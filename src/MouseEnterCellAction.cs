/*
 * Scales the cell's chip when the action completes, not before. The constructor registers the
 * action as the cell's MouseOverAction, so the last one built is the current one. Duration is
 * never set, so the first Update completes it.
 */
using UnityEngine;

/// <summary>
/// The chip under the pointer grows a little; MouseLeaveCellAction brings it back.
/// </summary>
public class MouseEnterCellAction : ZAction
{
    private readonly Cell _cell;
    private readonly float _scale;

    public MouseEnterCellAction(Cell cell) : this(cell, 1.1f)
    {
    }

    protected MouseEnterCellAction(Cell cell, float scale)
    {
        _cell = cell;
        _scale = scale;
        cell.MouseOverAction = this;
    }

    protected override void OnComplete()
    {
        if (_cell.ChipGameObject != null)
        {
            _cell.ChipGameObject.transform.localScale = Vector3.one * _scale;
        }
        // Clears the cell's link only while this action is still the current one, so a newer enter
        // or leave registered on the cell keeps its link.
        if (_cell.MouseOverAction == this)
        {
            _cell.MouseOverAction = null;
        }
    }
}
