/*
 * Pulses the selected chip's scale from the action's elapsed time and sets it back to 1 on
 * completion; the infinite Duration means time alone never ends the action.
 */
using UnityEngine;

/// <summary>
/// The selected chip pulses until the selection ends.
/// </summary>
public class DefaultSelectCellAction : ZAction
{
    private readonly Cell _cell;

    public DefaultSelectCellAction(Cell cell)
    {
        _cell = cell;
        Duration = float.PositiveInfinity;
    }

    protected override void Step(float t)
    {
        // The scale is 1.1 ± 0.1, so it stays between 1.0 and 1.2.
        SetScale(1.1f + 0.1f * Mathf.Sin(Elapsed * 8f));
    }

    protected override void OnComplete()
    {
        SetScale(1f);
    }

    private void SetScale(float scale)
    {
        if (_cell.ChipGameObject != null)
        {
            _cell.ChipGameObject.transform.localScale = Vector3.one * scale;
        }
    }
}
