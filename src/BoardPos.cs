/// <summary>
/// A cell's column and row on the board; rows count downwards.
/// </summary>
public struct BoardPos
{
    public static readonly BoardPos Zero = new BoardPos(0, 0);

    public int x;
    public int y;

    public BoardPos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
