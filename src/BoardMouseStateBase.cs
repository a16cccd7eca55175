using UnityEngine;

/// <summary>
/// What a mouse press does on the board; the board's MouseState holds the current way.
/// </summary>
public class BoardMouseStateBase
{
    protected readonly MatchBoard Board;

    public BoardMouseStateBase(MatchBoard board)
    {
        Board = board;
    }

    public virtual void MouseDown(Vector2 point, int button)
    {
    }
}
