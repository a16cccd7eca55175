using System.Collections.Generic;

/// <summary>
/// Rules added to a board: told of its start and end, its matches and the values it sets, and
/// updated each frame.
/// </summary>
public interface IBoardStrategy
{
    void OnInit(MatchBoard board);
    void OnUnInit();
    void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> cells);
    void Update(MatchBoard board, float dt);
    void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos pos);
}
