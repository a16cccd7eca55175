// The match-3 scene: the main and super-map cameras, the canvas with the match-3 main menu (moves
// left, gold, the obstacle items dock) and the board's start, which loads the player's level. Keys:
// level=N, relaxed=true, seed=N (the chips' colours; 1 by default).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BoardScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        Player player = Singleton<GameManager>.Instance.Player;
        if (args.ContainsKey("level")) player.CurrentLevelNumber = int.Parse(args["level"]);
        if (args.ContainsKey("relaxed")) player.RelaxedMode = bool.Parse(args["relaxed"]);
        UnityEngine.Random.InitState(args.ContainsKey("seed") ? int.Parse(args["seed"]) : 1);
        Host.Register("BoardEffects/BaseTile_tutor_8_outlinr", new GameObject("BaseTile_tutor_8_outlinr"));

        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        new GameObject("SuperMapCamera", typeof(Camera)) { tag = "SuperMapCamera" };
        GameObject canvas = Scene.Root("Canvas", typeof(Canvas));
        GameObject menu = Scene.Node(UIConsts.FORM_ID.MATCH3_MAIN_MENU, canvas.transform);
        Scene.Node("MovesCounter", menu.transform, typeof(MovesCounter)).GetComponent<MovesCounter>().MovesText = Scene.Text("MovesText", menu.transform.Find("MovesCounter"));
        Scene.Node("ResourcesDock", menu.transform, typeof(ResourcesDock)).GetComponent<ResourcesDock>().GoldText = Scene.Text("GoldText", menu.transform.Find("ResourcesDock"));
        Scene.Activate(DockScreen.Dock(menu.transform));
        GameObject start = Scene.Root("MatchBoard", typeof(MatchBoardStarter));
        start.GetComponent<MatchBoardStarter>().Canvas = canvas.GetComponent<Canvas>();
        Scene.Activate(canvas);
        Scene.Activate(start);
        // The camera comes to the first area.
        Host.Run(1.2f, Program.FRAME);
    }

    public static MatchBoard Board
    {
        get { return GameObject.Find("MatchBoard").GetComponent<MatchBoardStarter>().Board; }
    }

    /// <summary>A click on the board cell at column, row.</summary>
    public static void Cell(string[] args)
    {
        Program.Tap(Camera.main.WorldToScreenPoint(Board.GetCell(int.Parse(args[0]), int.Parse(args[1])).transform.position));
    }

    /// <summary>The next area, as the level map's choice of an area would.</summary>
    public static void Next(string[] args)
    {
        Board.GoToNextArea();
    }

    /// <summary>The game's save of the level, as on leaving it.</summary>
    public static void Save(string[] args)
    {
        Board.SaveCurrentLevel();
    }

    /// <summary>The board's part for the dock: "add &lt;item&gt; [n]" as on the dock screen.</summary>
    public static void Add(string[] args)
    {
        DockScreen.Add(args);
    }

    /// <summary>The debug key's move: a swap that matches.</summary>
    public static void Cheat(string[] args)
    {
        Board.MatchOnCheat();
    }

    /// <summary>The grid: a chip letter (R G B Y P, X bomb, A amphora, _ a place waiting) and
    /// its mark (* level tile, ~ fog, ! last tiles' sparkle); then what else is on the cells.</summary>
    public static void Show(string[] args)
    {
        MatchBoard board = Board;
        Cell selected = board.GetSelectCell();
        Console.WriteLine("board " + board.MapData.MapObject.name + " area=" + board.MatchBoardData.ActiveArea + " moves=" + board.MatchBoardData.MoveCount
            + " state=" + board.BoardState + (selected != null ? " selected=" + selected.BoardPos.x + "," + selected.BoardPos.y : ""));
        Console.WriteLine("   " + string.Concat(Enumerable.Range(0, board.MapData.Width).Select(x => x.ToString().PadLeft(3))));
        for (int y = 0; y < board.MapData.Height; y++)
        {
            string line = y.ToString().PadLeft(3);
            for (int x = 0; x < board.MapData.Width; x++)
            {
                Cell cell = board.GetCell(x, y);
                char mark = cell.TileGameObject != null && cell.TileGameObject.GetComponent<ParticleSystem>() != null ? '!' : cell.TileType == TileType.TT_LevelTile ? '*' : cell.CellType == CellType.CT_Fog ? '~' : ' ';
                line += " " + "  _ RGBYP XA"[(int)cell.ChipType] + mark;
            }
            Console.WriteLine(line);
        }
        foreach (Transform t in board.MapData.MapObject.transform)
            foreach (Transform child in t)
                if (child.gameObject.activeSelf && child.gameObject != t.GetComponent<Cell>().ChipGameObject && child.gameObject != t.GetComponent<Cell>().TileGameObject)
                    Console.WriteLine("on " + t.name + ": " + child.name);
    }
}
