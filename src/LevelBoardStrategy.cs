using System.Collections.Generic;

/// <summary>
/// The game's rules around the board: play starts once the level is checked; a cleared level is won
/// and the next one is the player's; a level won or out of moves loses its save; the level's save
/// carries the collected items (OnObstacleItemSaveLoadEvent), the moves left, the active area and
/// the cells, and a saved level resumes from it.
/// </summary>
public class LevelBoardStrategy : IBoardStrategy
{
    public void OnInit(MatchBoard board)
    {
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            RaiseSaveLoad("Load");
            SavedLevelData saved = Singleton<GameManager>.Instance.Player.SavedLevelData;
            board.MatchBoardData.MoveCount = saved.MoveCount;
            for (int i = 0; i < saved.Chips.Count; i++)
            {
                Cell cell = board.GetCell(i % board.MapData.Width, i / board.MapData.Width);
                cell.ChipType = saved.Chips[i];
                cell.TileType = saved.Tiles[i];
                cell.CellType = saved.CellTypes[i];
                cell.UpdateChipObject();
                cell.UpdateTileObject();
            }
            // MatchBoard places the camera only for a level without a save: a saved one resumes on
            // its saved area.
            board.MoveCameraToArea(saved.ActiveArea, false);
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
            // After the data's last level the player stays on it.
            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber < Singleton<GameManager>.Instance.GameData.LevelNames.Count)
            {
                Singleton<GameManager>.Instance.Player.CurrentLevelNumber++;
            }
            Singleton<GameManager>.Instance.Player.ClearSavedLevel();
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
            SavedLevelData saved = Singleton<GameManager>.Instance.Player.SavedLevelData;
            saved.MoveCount = board.MatchBoardData.MoveCount;
            saved.ActiveArea = board.MatchBoardData.ActiveArea;
            for (int y = 0; y < board.MapData.Height; y++)
            {
                for (int x = 0; x < board.MapData.Width; x++)
                {
                    Cell cell = board.GetCell(x, y);
                    saved.Chips.Add(cell.ChipType);
                    saved.Tiles.Add(cell.TileType);
                    saved.CellTypes.Add(cell.CellType);
                }
            }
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
