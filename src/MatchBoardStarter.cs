using UnityEngine;
using X_UniTMX;

/// <summary>
/// The match-3 scene's start: builds the player's level from its map file, then drives the board
/// with the mouse and the frame time.
/// </summary>
public class MatchBoardStarter : MonoBehaviour
{
    // A map's tile ids: 1 no cell, 2 a random chip, 3-7 the chip colours, 8 a random chip on a level
    // tile, 9 a bomb, 10 a random chip in fog. AvailableForPlacement stands for a random chip.
    private static readonly ChipType[] TileChips = { ChipType.None, ChipType.None, ChipType.AvailableForPlacement, ChipType.CT_Red, ChipType.CT_Green, ChipType.CT_Blue, ChipType.CT_Yellow, ChipType.CT_Purple, ChipType.AvailableForPlacement, ChipType.CT_Bomb, ChipType.AvailableForPlacement };

    public Canvas Canvas;
    public MatchBoard Board;

    private void Start()
    {
        Map map = new Map(Resources.Load<TextAsset>("Levels/level_" + Singleton<GameManager>.Instance.Player.CurrentLevelNumber));
        Board = new MatchBoard();
        for (int y = 0; y < map.Height; y++)
        {
            for (int x = 0; x < map.Width; x++)
            {
                map.SetCell(CreateCell(map, x, y));
            }
        }
        Board.AddBoardStrategy(new LevelBoardStrategy());
        Board.Init(map, Camera.main, Canvas);
        Board.UpdateAnimationsShowing();
        Board.TryInitMovesCounter(null);
        Board.TryInitResourcesCounter(null);
        EventManager.OnUpdateAnimationsShowing += OnUpdateAnimationsShowing;
    }

    /// <summary>
    /// The cell at a map position, in the area of the last area layer ("Main", "New-1", ...) with a
    /// tile there.
    /// </summary>
    private Cell CreateCell(Map map, int x, int y)
    {
        GameObject go = new GameObject(x + "," + y);
        go.transform.SetParent(map.MapObject.transform, false);
        // As the map lays its tiles, a row's point is one row lower than its top: there
        // GetCellOnPoint finds the cell.
        go.transform.localPosition = new Vector3(x * MatchConsts.CELL_SIZE.x, -(y + 1) * MatchConsts.CELL_SIZE.y, 0f) / 100f;
        Cell cell = go.AddComponent<Cell>();
        cell.BoardPos = new BoardPos(x, y);
        int tile = 0;
        Layer layer;
        for (int area = 0; (layer = map.GetLayer(area == 0 ? "Main" : "New-" + area)) != null; area++)
        {
            if (layer.GetTile(x, y) != 0)
            {
                cell.AreaIndex = area;
                tile = layer.GetTile(x, y);
            }
        }
        cell.ChipType = TileChips[tile] == ChipType.AvailableForPlacement ? Board.GetRandomChipForCell(cell) : TileChips[tile];
        if (tile == 8)
        {
            cell.TileType = TileType.TT_LevelTile;
        }
        if (tile == 10)
        {
            cell.CellType = CellType.CT_Fog;
        }
        cell.UpdateChipObject();
        cell.UpdateTileObject();
        return cell;
    }

    private void Update()
    {
        Board.MousePos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            Board.MouseState.MouseDown(Input.mousePosition, 0);
        }
        Board.Update(Time.deltaTime);
    }

    private void OnUpdateAnimationsShowing(EventData e)
    {
        Board.UpdateAnimationsShowing();
    }

    private void OnDestroy()
    {
        EventManager.OnUpdateAnimationsShowing -= OnUpdateAnimationsShowing;
        Board.UnInit();
    }
}
