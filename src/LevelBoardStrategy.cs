using System.Collections.Generic;

/// <summary>
/// The game's rules around the board: play starts once the level is checked; a cleared level is won
/// and the next one is the player's; a level out of moves is lost with its save; the level's save
/// carries the collected items (OnObstacleItemSaveLoadEvent).
/// </summary>
public class LevelBoardStrategy : IBoardStrategy
{
    public void OnInit(MatchBoard board)
    {
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            RaiseSaveLoad("Load");
            // MatchBoard places the camera only for a level without a save: a saved one resumes on
            // its first area.
            board.MoveCameraToArea(0, false);
        }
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
        else if (type == BoardValueType.BVT_AllLevelStuffCleared)
        {
            Singleton<GameManager>.Instance.Player.CurrentLevelNumber++;
            Singleton<GameManager>.Instance.Settings.Save(false);
        }
        else if (type == BoardValueType.BVT_OutOfMoves)
        {
            Singleton<GameManager>.Instance.Player.ClearSavedLevel();
            Singleton<GameManager>.Instance.Settings.Save(false);
        }
        else if (type == BoardValueType.BVT_SaveLevel)
        {
            RaiseSaveLoad("Save");
            Singleton<GameManager>.Instance.Settings.Save(false);
        }
    }

    private static void RaiseSaveLoad(string what)
    {
        EventData e = new EventData("OnObstacleItemSaveLoadEvent");
        e.Data[what] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(e);
    }
}
