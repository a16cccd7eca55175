/// <summary>
/// The chip the pointer left goes back to its size.
/// </summary>
public class MouseLeaveCellAction : MouseEnterCellAction
{
    public MouseLeaveCellAction(Cell cell) : base(cell, 1f)
    {
    }
}
