using System.Collections.Generic;

/// <summary>
/// The game's rules around the board: play starts once the level is checked.
/// </summary>
public class LevelBoardStrategy : IBoardStrategy
{
    public void OnInit(MatchBoard board)
    {
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> cells)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos pos)
    {
        if (type == BoardValueType.BVT_CheckLevel)
        {
            board.MatchBoardData.CheckBadge(board, false);
            board.BoardState = GameBoardState.GBS_Play;
        }
    }
}
