/*
 * Runs a match-three board laid over a tile map split into numbered areas, one of which is active
 * at a time. Init builds per-area bounds and data from the map, breaks up starting runs of three,
 * notifies the registered strategies and moves the camera; UnInit undoes the subscriptions and
 * drops references. Each Update tracks the cell under the pointer, refreshes scheduled areas,
 * ticks the match core, strategies, cell animations and the two action queues. A player swap goes
 * through SwapCell, which trial-swaps chip types to detect a match, spends a move and queues a
 * swap action, while Refresh later resolves matches and, once nothing falls, checks badges, end of
 * level, out of moves, challenge and battle turns. Level progress lives in the player's
 * MatchBoardData, and strategies hear about board events through SetBoardValue.
 */
using UnityEngine;
using System;
using X_UniTMX;
using System.Collections.Generic;
/// <summary>
/// Builds on ZActionWorker, whose inherited queue (AddParalelAction, UpdateActions, ResetActions)
/// carries the board's animations and delayed steps.
/// </summary>
public class MatchBoard : ZActionWorker
{
    /// <summary>
    /// Default camera tween duration in seconds, used by MoveCameraToArea, MoveCameraToPos and
    /// Init.
    /// </summary>
    public const float BOARD_MOVE_TIME = 1f;
    /// <summary>
    /// Screen-space pointer position that GetCellOnPoint reads every Update; it keeps this starting
    /// value until input code writes to it.
    /// </summary>
    public Vector3 MousePos = new Vector3(-6666f, -6666f, 0f);
    private Camera _camera;
    /// <summary>
    /// Currently selected cell, set only through SetSelectCell and cleared after every accepted
    /// swap.
    /// </summary>
    private Cell _selCell;
    /// <summary>
    /// Board position of the first cell of the last accepted swap; Refresh passes it to OnMatch as
    /// the last cell.
    /// </summary>
    private BoardPos _lastSelCell;
    /// <summary>
    /// Highlight action of the current selection; it is completed before a new one replaces it so
    /// only one highlight runs.
    /// </summary>
    private ZAction _selectAction;
    /// <summary>
    /// Counts OnMatch calls since the last reset; it picks the match sound and, when above zero in
    /// a settled Refresh, signals that cascades finished.
    /// </summary>
    private int _cascadeCounter;
    /// <summary>
    /// Area indices waiting for a Refresh on the next Update; a set, so several requests for one
    /// area in a frame cause one refresh.
    /// </summary>
    private HashSet<int> _refreshBoardSchedule;
    public int RemovedChipsCount;
    public GameBoardState BoardState;
    public MatchStrategy MatchCore;
    /// <summary>
    /// Strategies notified, in the order added, on init, match, value changes, each Update and
    /// uninit.
    /// </summary>
    private List<IBoardStrategy> _strategiesList;
    /// <summary>
    /// Finish command kept by FinishLevel so that Refresh can call FinishLevel again with it once
    /// all bombs have blown.
    /// </summary>
    private BoardValueType _finishBoardCommand;
    private Canvas _canvas;
    public bool MousePressed;
    /// <summary>
    /// Kind of refresh requested; once RT_Humman it is not overwritten by SetMustRefresh until
    /// Refresh of the active area sets it back to RT_None.
    /// </summary>
    public RefreshType RefreshType;
    public Map MapData;
    /// <summary>
    /// Set false when a swap produces a match and true when Refresh then finds matches with
    /// RefreshType RT_Humman.
    /// </summary>
    public bool MatchHandled;
    /// <summary>
    /// Multiplier on the half area size in GetRectForArea; with 1 the active rectangle is exactly
    /// one area wide and high.
    /// </summary>
    public int ActiveRectExtender;
    /// <summary>
    /// Input state object; FinishLevel and the out-of-moves path call MouseDown on it with a zero
    /// position and button 1.
    /// </summary>
    public BoardMouseStateBase MouseState;
    /// <summary>
    /// BPT_None allows swaps and selection; BPT_Strategys skips the refresh, strategy and animation
    /// part of Update; BPT_Actions stops both action queues; finishing sets BPT_Input.
    /// </summary>
    public BoardPauseType PauseType;
    /// <summary>
    /// Map width and height in cells, set in Init and used as the bounds of full-board loops.
    /// </summary>
    public Vector2 BoardSize
    {
        get;
        private set;
    }
    /// <summary>
    /// Active area bounds in board cells: x is the least column, y the least row, z the greatest
    /// column, w the greatest row, as built by GetRectForArea.
    /// </summary>
    public Vector4 ActiveRect;
    /// <summary>
    /// Cell under the pointer during the last Update, kept so leave and enter are sent only when it
    /// changes.
    /// </summary>
    public Cell CellOnMouse;
    /// <summary>
    /// Cells from the last swap that matched or carried a glowing chip, plus special chips set off
    /// by BlowSpecialChip.
    /// </summary>
    public List<Cell> JustSwapedCells;
    public bool ClearSwappedCells;
    public GameObject EffectsContainer;
    public GameData.PowerUpType ActivePowerUp;
    public bool IsPowerupDragging;
    /// <summary>
    /// Separate action queue for power-ups, updated right after the board's own queue and paused
    /// with it.
    /// </summary>
    public ZActionWorker PowerUpWorker;
    public MatchBoardShaker BoardShaker;
    /// <summary>
    /// Gaps in seconds between consecutive matching swaps, trimmed in SwapCell to the ones that
    /// fall in a five-second window.
    /// </summary>
    private List<float> _makeXMatchesIn5SecondsTimes;
    /// <summary>
    /// Seconds since the last matching swap, advanced every Update.
    /// </summary>
    private float _makeXMatchesIn5SecondsCurrent;
    /// <summary>
    /// Stored on the player object rather than here, so code that reads Player.MatchBoardData,
    /// including the tutorial checks below, sees the same data.
    /// </summary>
    public MatchLevelData MatchBoardData
    {
        get
        {
            return Singleton<GameManager>.Instance.Player.MatchBoardData;
        }
        set
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData = value;
        }
    }
    /// <summary>
    /// Sets up a fresh level state; assigning MatchBoardData replaces the player's level data, so
    /// creating a board discards what the player held before.
    /// </summary>
    public MatchBoard()
    {
        ActivePowerUp = GameData.PowerUpType.None;
        IsPowerupDragging = false;
        ActiveRectExtender = 1;
        MatchBoardData = new MatchLevelData();
        MatchCore = new MatchStrategy();
        _selCell = null;
        _cascadeCounter = 0;
        RefreshType = RefreshType.RT_None;
        _refreshBoardSchedule = new HashSet<int>();
        _strategiesList = new List<IBoardStrategy>();
        BoardState = GameBoardState.GBS_StartLevelAnimation;
        JustSwapedCells = new List<Cell>();
        MouseState = new BoardMouseMatchingState(this);
        PauseType = BoardPauseType.BPT_None;
        MousePressed = false;
        // Holder object for board effects and icons, destroyed in UnInit.
        EffectsContainer = new GameObject();
        EffectsContainer.name = "BoardEffectsAndIcons";
        PowerUpWorker = new ZActionWorker();
        MatchHandled = false;
        _finishBoardCommand = BoardValueType.BVT_AllLevelStuffCleared;
        RemovedChipsCount = 0;
        ClearSwappedCells = false;
        _makeXMatchesIn5SecondsTimes = new List<float>();
        _makeXMatchesIn5SecondsCurrent = 0f;
        _playerMadeMoveInBattle = false;
        // Read once here; afterwards only SwapCell changes it, to true, when tutorial 51 is shown.
        _tutor51Showed = Singleton<GameManager>.Instance.Player.IsTutorialShowed("51");
        // Tutorial counters use -1 for inactive; a positive value counts down once per accepted
        // swap and the tutorial shows when it reaches zero.
        _tutor51Counter = -1;
        _tutor2Counter = -1;
        _tutor4Counter = -1;
        _tutor5_6Counter = -1;
        _tutor7Counter = -1;
        _tutor10Counter = -1;
        _tutor12Counter = -1;
        _tutor39Counter = -1;
        _tutor48Counter = -1;
        _tutor52Counter = -1;
    }
    public Camera GetCamera()
    {
        return _camera;
    }
    public Canvas GetCanvas()
    {
        return _canvas;
    }
    /// <summary>
    /// Converts the cell's world position to canvas-local coordinates, truncates them to ints and
    /// raises the score event with the points and offset flag.
    /// </summary>
    public void AddScorePoints(Cell cell, int points, bool useOffset = false)
    {
        var pos = cell.transform.position;
        pos = ConvertPositionFromLocalToScreenSpace(pos);
        var ed = new EventData("OnAddScorePoints");
        ed.Data["x"] = (int)pos.x;
        ed.Data["y"] = (int)pos.y;
        ed.Data["points"] = points;
        ed.Data["useOffset"] = useOffset;
        Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(ed);
    }
    /// <summary>
    /// Only a cell whose chip type is AvailableForPlacement is changed, to Reserved; null and any
    /// other type are left alone.
    /// </summary>
    private void InitChipForChallenge(Cell cell)
    {
        if (cell != null && cell.ChipType == ChipType.AvailableForPlacement)
        {
            cell.ChipType = ChipType.Reserved;
        }
    }
    /// <summary>
    /// Clearing CA_SpecialChecked lets the special chip be handled again, and scheduling a refresh
    /// of its area makes the next Update process it with the selection cleared.
    /// </summary>
    public void BlowSpecialChip(Cell bomb)
    {
        bomb.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
        JustSwapedCells.Add(bomb);
        SetSelectCell(null);
        SetMustRefresh(bomb.AreaIndex);
    }
    /// <summary>
    /// Must run before Update: it sets the camera, canvas, map and size that later calls use, and
    /// the order here matters, since chips are finalised before strategies get OnInit and the
    /// camera moves after that.
    /// </summary>
    public void Init(Map mapData, Camera camera, Canvas canvas)
    {
        DoNotUpdate = false;
        _prevFallCount = 0;
        _camera = camera;
        _canvas = canvas;
        MapData = mapData;
        BoardSize = new Vector2(MapData.Width, MapData.Height);
        // CurrentLevelNumber is 1-based, so level 1 reads index 0 of the Scores table; Moves below
        // is indexed the same way.
        MatchBoardData.InitData(Singleton<GameManager>.Instance.GameData.Scores[Singleton<GameManager>.Instance.Player.CurrentLevelNumber - 1]);
        Singleton<GameManager>.Instance.Player.ObstacleItems.Clear();
        Singleton<GameManager>.Instance.Player.GemBlockerItems.Clear();
        Singleton<GameManager>.Instance.ServerStatistic.StartLevelSession();
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelname", mapData.MapObject.name);
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelnumber", Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "0");
        MatchBoardData.MoveCount = Singleton<GameManager>.Instance.GameData.Moves[Singleton<GameManager>.Instance.Player.CurrentLevelNumber - 1];
        MatchBoardData.MovesUsedCave = 0;
        MatchBoardData.MovesUsedBattle = 0;
        // Starts as Completed and drops to NotVisited if any cell is a cave entrance, so a level
        // without a cave counts its cave as done.
        MatchBoardData.BadgeStatistic.CaveState = ECaveState.Completed;
        for (int i = 0; i < BoardSize.y; i++)
        {
            for (int j = 0; j < BoardSize.x; j++)
            {
                Cell cell = MapData.GetCell(j, i);
                // Cells with a negative AreaIndex belong to no area and are kept out of area
                // bounds, though they still go through InitChipAsFalling.
                if (cell.AreaIndex >= 0)
                {
                    if (cell.IsChip() || cell.IsBlocker() || cell.TileType != TileType.TT_None)
                    {
                        FieldAreaData fieldAreaData = null;
                        // The first qualifying cell of an area creates its data from the layer
                        // named Main for area 0 or New-N otherwise, so area 3 reads layer New-3.
                        if (!MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
                        {
                            string name = "Main";
                            if (cell.AreaIndex > 0)
                            {
                                name = string.Format("New-{0}", cell.AreaIndex);
                            }
                            Layer layer = mapData.GetLayer(name);
                            fieldAreaData = new FieldAreaData(layer, cell.AreaIndex, Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
                            MatchBoardData.AreaData[cell.AreaIndex] = fieldAreaData;
                        }
                        else
                        {
                            fieldAreaData = MatchBoardData.AreaData[cell.AreaIndex];
                        }
                        // Grows the area's bounding rectangle one cell at a time; CalcCenter runs
                        // after each step, so Center is final only after the last cell of the
                        // area.
                        fieldAreaData.BoundRectTL.x = Mathf.Min(cell.BoardPos.x, fieldAreaData.BoundRectTL.x);
                        fieldAreaData.BoundRectTL.y = Mathf.Min(cell.BoardPos.y, fieldAreaData.BoundRectTL.y);
                        fieldAreaData.BoundRectRB.x = Mathf.Max(cell.BoardPos.x, fieldAreaData.BoundRectRB.x);
                        fieldAreaData.BoundRectRB.y = Mathf.Max(cell.BoardPos.y, fieldAreaData.BoundRectRB.y);
                        fieldAreaData.CalcCenter();
                    }
                }
                if (cell.CellType == CellType.CT_SecretCaveEntrance)
                {
                    MatchBoardData.BadgeStatistic.CaveState = ECaveState.NotVisited;
                }
                MatchCore.InitChipAsFalling(this, cell);
            }
        }
        // Row pass that breaks horizontal runs of three equal chip types; only types from
        // CT_TopLeft to CT_HyperCube count, anything else resets the run. For A A A B the third A
        // is replaced, then the run restarts so B begins a new run of one.
        for (int y = 0; y < BoardSize.y; y++)
        {
            int runLength = 0;
            ChipType runType = ChipType.None;
            for (int x = 0; x < BoardSize.x; x++)
            {
                Cell cell = MapData.GetCell(x, y);
                ChipType chipType = cell.ChipType;
                if (chipType >= ChipType.CT_TopLeft && chipType <= ChipType.CT_HyperCube)
                {
                    if (chipType == runType)
                    {
                        runLength++;
                        if (runLength == 3)
                        {
                            // The new type is drawn excluding the types of the four neighbours, so
                            // as long as the match core keeps to that list the cell can no longer
                            // pair with any neighbour; for A A A A A the result is A A x A A.
                            List<ChipType> nearestChipsTypes = GetNearestChipsTypes(cell);
                            cell.ChipType = MatchCore.GetRandomChipIdExcept(this, cell.AreaIndex, nearestChipsTypes);
                            cell.UpdateChipObject();
                            runLength = 1;
                            runType = ChipType.None;
                        }
                    }
                    else
                    {
                        runLength = 1;
                        runType = chipType;
                    }
                }
                else
                {
                    runLength = 0;
                    runType = ChipType.None;
                }
            }
        }
        // Same check down each column; it runs after the row pass, and because a replacement
        // avoids all four neighbour types it does not create a new horizontal run of three.
        for (int x = 0; x < BoardSize.x; x++)
        {
            int runLength = 0;
            ChipType runType = ChipType.None;
            for (int y = 0; y < BoardSize.y; y++)
            {
                Cell cell = MapData.GetCell(x, y);
                ChipType chipType = cell.ChipType;
                if (chipType >= ChipType.CT_TopLeft && chipType <= ChipType.CT_HyperCube)
                {
                    if (chipType == runType)
                    {
                        runLength++;
                        if (runLength == 3)
                        {
                            List<ChipType> nearestChipsTypes = GetNearestChipsTypes(cell);
                            cell.ChipType = MatchCore.GetRandomChipIdExcept(this, cell.AreaIndex, nearestChipsTypes);
                            cell.UpdateChipObject();
                            runLength = 1;
                            runType = ChipType.None;
                        }
                    }
                    else
                    {
                        runLength = 1;
                        runType = chipType;
                    }
                }
                else
                {
                    runLength = 0;
                    runType = ChipType.None;
                }
            }
        }
        // Strategies see the board only after every starting run has been broken.
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnInit(this);
        }
        // For a fresh level the camera jumps to cell (6,0) without animation and then tweens to
        // area 0, which also makes area 0 active.
        if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            MoveCameraToPos(new BoardPos(6, 0), false, default(Vector3), BOARD_MOVE_TIME);
            MoveCameraToArea(0, true, BOARD_MOVE_TIME, 0f, 0f);
        }
        // Cave areas are moved to the cave map layer, including a one-cell margin, so the super
        // map does not show them.
        foreach (KeyValuePair<int, FieldAreaData> area in MatchBoardData.AreaData)
        {
            if (area.Value.BoardType == BoardType.Cave)
            {
                HideAreaFromSuperMap(area.Value);
            }
        }

        // When IntroOutroState is NotNeeded or OutroNeeded, AfterIntroOutro waits for the
        // intro/outro event; any other state runs it at once.
        if (Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.NotNeeded || Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.OutroNeeded)
        {
            EventManager.OnIntroOutroShowedEvent += OnIntroOutroShowed;
        }
        else
        {
            AfterIntroOutro();
        }

        // These four handlers are removed in UnInit; calling Init again without UnInit would
        // subscribe them a second time.
        EventManager.OnTutorialWindowClosedEvent += OnTutorialWindowClosed;
        EventManager.OnCloseTutorClickedEvent += OnCloseTutorClicked;
        EventManager.OnTutorSignalEvent += OnTutorSignalEvent;
        EventManager.OnBattleWonMessageShowedEvent += OnBattleWonMessageShowed;
    }
    /// <summary>
    /// Returns the chip types above, below, left and right of the cell, in that order; duplicates
    /// are kept.
    /// </summary>
    private List<ChipType> GetNearestChipsTypes(Cell cell)
    {
        List<ChipType> list = new List<ChipType>();
        int x = cell.BoardPos.x;
        int y = cell.BoardPos.y;
        list.Add(GetCell(x, y - 1).ChipType);
        list.Add(GetCell(x, y + 1).ChipType);
        list.Add(GetCell(x - 1, y).ChipType);
        list.Add(GetCell(x + 1, y).ChipType);
        return list;
    }
    /// <summary>
    /// Removes itself first so one shown event triggers AfterIntroOutro only once.
    /// </summary>
    private void OnIntroOutroShowed(EventData e)
    {
        EventManager.OnIntroOutroShowedEvent -= OnIntroOutroShowed;

        AfterIntroOutro();
    }
    /// <summary>
    /// Sends BVT_CheckLevel to the strategies now and runs the tutorial checks five seconds later.
    /// </summary>
    private void AfterIntroOutro()
    {
        LeanTween.delayedCall(5f, () => {
            CheckTutors();
        });
        SetBoardValue(BoardValueType.BVT_CheckLevel);
    }
    /// <summary>
    /// Polls every 0.1 seconds until the match-three main menu form exists, then starts its moves
    /// counter; the retries have no limit.
    /// </summary>
    public void TryInitMovesCounter(EventData eData)
    {
        GameObject mainMenu = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
        if (mainMenu)
        {
            mainMenu.transform.Find("MovesCounter").GetComponent<MovesCounter>().DelayedStart();
        }
        else
        {
            LeanTween.delayedCall(0.1f, () => {
                TryInitMovesCounter(eData);
            });
        }
    }
    /// <summary>
    /// Same polling as TryInitMovesCounter, for the resources dock.
    /// </summary>
    public void TryInitResourcesCounter(EventData eData)
    {
        var mainMenu = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
        if (mainMenu)
        {
            mainMenu.transform.Find("ResourcesDock").GetComponent<ResourcesDock>().DelayedStart();
        }
        else
        {
            LeanTween.delayedCall(0.1f, () => {
                TryInitResourcesCounter(eData);
            });
        }
    }
    public void QuickRestart()
    {
    }
    /// <summary>
    /// Asks the match core for a possible match in the active rectangle and, if it names at least
    /// two cells, swaps the first two through SwapCell, which still applies pause and move rules.
    /// </summary>
    public void MatchOnCheat()
    {
        List<Cell> aDellCell = new List<Cell>();
        MatchCore.GetCanMatch(this, aDellCell, ActiveRect, false);
        if (aDellCell.Count >= 2)
        {
            SwapCell(aDellCell[0], aDellCell[1]);
        }
    }
    /// <summary>
    /// Order matters: state goes to Unloading and queued actions are cleared before strategies hear
    /// BVT_UnloadLevel and OnUnInit, and only then are references dropped and event handlers
    /// removed.
    /// </summary>
    public void UnInit()
    {
        BoardState = GameBoardState.GBS_Unloading;
        ResetActions();
        SetBoardValue(BoardValueType.BVT_UnloadLevel);
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnUnInit();
        }
        _camera = null;
        _selectAction = null;
        _selCell = null;
        MatchCore = null;
        MapData = null;
        MouseState = null;
        JustSwapedCells.Clear();
        _strategiesList.Clear();
        UnityEngine.Object.Destroy(EffectsContainer);
        EffectsContainer = null;

        EventManager.OnTutorialWindowClosedEvent -= OnTutorialWindowClosed;
        EventManager.OnCloseTutorClickedEvent -= OnCloseTutorClicked;
        EventManager.OnTutorSignalEvent -= OnTutorSignalEvent;
        EventManager.OnBattleWonMessageShowedEvent -= OnBattleWonMessageShowed;
    }
    /// <summary>
    /// Works out the active area's result and the whole level's result, then picks at most one
    /// notification; nothing happens once the level's statistic is marked finished.
    /// </summary>
    public void UpdateBoardStatistic(bool checkLevelTileOnly = false)
    {
        if (MatchBoardData.BadgeStatistic.Finished)
        {
            return;
        }
        // Badge flags of the active area are refreshed before the loop so the totals include the
        // latest move.
        BadgeStatistic badgeStatistic = MatchBoardData.ActiveAreaData.BadgeStatistic;
        badgeStatistic.CheckBadge(this, false);
        int levelTilesLeft = 0;
        bool allBadges = true;
        bool levelCleared = true;
        // allBadges fails if any area lacks its badge; levelCleared fails on any unfinished battle
        // or any non-cave area not fully cleared.
        foreach (KeyValuePair<int, FieldAreaData> area in MatchBoardData.AreaData)
        {
            if (!area.Value.BadgeStatistic.Badge)
            {
                allBadges = false;
            }
            if (area.Value.BattleData.IsBattle && !area.Value.BattleData.Finished)
            {
                levelCleared = false;
            }
            if (!area.Value.CaveData.IsCave && !area.Value.BadgeStatistic.AllCleared)
            {
                levelCleared = false;
            }
            // The level tiles still uncleared across all areas drive the last-tiles hint below.
            levelTilesLeft += area.Value.BadgeStatistic.TotalLevelTiles - area.Value.BadgeStatistic.ClearedLevelTiles;
        }
        bool isBattle = MatchBoardData.ActiveAreaData.BattleData.IsBattle;
        bool battleWon = isBattle && MatchBoardData.ActiveAreaData.BattleData.Finished;
        // First case: the active area is done, as a won battle or a fully cleared non-battle area,
        // while the level as a whole is not.
        if ((isBattle && battleWon && !levelCleared) || (!isBattle && badgeStatistic.AllCleared && !levelCleared))
        {
            EventData ed = new EventData("OnShowLevelTilesClearedNotify");
            ed.Data["Type"] = ClearedTilesNotification.NotifyType.BoardCleared;
            if (MatchBoardData.ActiveAreaData.BattleData.IsBattle)
            {
                ed.Data["BoardType"] = BoardType.Battle;
            }
            else
            {
                ed.Data["BoardType"] = MatchBoardData.ActiveAreaData.BoardType;
            }
            ed.Data["mark_minimap"] = true;

            Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(ed);
            PreRefresh();
            // Queues a refresh of the active area through an ExecuteAction with a time argument of
            // 2f, after the notify event.
            AddParalelAction(new ExecuteAction(delegate
			{
				Refresh(MatchBoardData.ActiveArea);
			}, 2f));
            // The board-cleared sound plays at most once per area, and never for battle or cave
            // boards, though the flag is still set for them.
            if (!MatchBoardData.ActiveAreaData.PlayedBoardClearedSound)
            {
                if ((BoardType)ed.Data["BoardType"] != BoardType.Battle && (BoardType)ed.Data["BoardType"] != BoardType.Cave)
                {
                    MusicManager.playSound("board_cleared");
                }
                MatchBoardData.ActiveAreaData.PlayedBoardClearedSound = true;
            }
        }
        else if (levelCleared)
        {
            // Second case: the whole level is cleared; with an unfinished cave only the flags are
            // reset, otherwise the level finishes with BVT_AllLevelStuffCleared.
            if (MatchBoardData.BadgeStatistic.CaveState != ECaveState.Completed)
            {
                MatchBoardData.BadgeStatistic.AllCleared = false;
                MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
                levelCleared = false;
            }
            else
            {
                MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
                MatchBoardData.BadgeStatistic.AllCleared = false;
                FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
                levelCleared = false;
            }
        }
        else if (!isBattle && !badgeStatistic.ContainsLevelTile() && checkLevelTileOnly && !allBadges)
        {
            EventData ed2 = new EventData("OnShowLevelTilesClearedNotify");
            ed2.Data["Type"] = ClearedTilesNotification.NotifyType.LevelTilesCleared;
            ed2.Data["BoardType"] = MatchBoardData.ActiveAreaData.BoardType;
            Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(ed2);
            if (!MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound)
            {
                MusicManager.playSound("all_red_tiles_cleared");
                MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound = true;
            }
        }
        // Once per level, when three or fewer level tiles remain across all areas (for example 10
        // total and 7 cleared), every remaining level tile on the whole board gets a particle
        // spawner.
        if (checkLevelTileOnly && levelTilesLeft <= 3 && !MatchBoardData.AddedLastLevelTilesHint)
        {
            MatchBoardData.AddedLastLevelTilesHint = true;
            for (int i = 0; i < BoardSize.x; i++)
            {
                for (int j = 0; j < BoardSize.y; j++)
                {
                    Cell cell = GetCell(i, j);
                    if (cell.TileType == TileType.TT_LevelTile)
                    {
                        cell.TileGameObject.AddComponent<LastLevelTilesParticleSpawner>();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds a rectangle around the area's centre with HALF_AREA_SIZE times ActiveRectExtender on
    /// each side; for centre (10,12), half size (4,5) and extender 1 the result is (6,7,14,17).
    /// Cave areas add the cave modifiers to the row bounds.
    /// </summary>
    public Vector4 GetRectForArea(int areaIndex)
    {
        FieldAreaData fieldAreaData = MatchBoardData.AreaData[areaIndex];
        if (fieldAreaData.BoardType == BoardType.Cave)
        {
            return new Vector4(fieldAreaData.Center.x - MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender, fieldAreaData.Center.y - MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender + BoardCameraScaler.CAVE_RECT_MODIFIER.CaveRectDyMin, fieldAreaData.Center.x + MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender, fieldAreaData.Center.y + MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender + BoardCameraScaler.CAVE_RECT_MODIFIER.CaveRectDyMax);
        }
        return new Vector4(fieldAreaData.Center.x - MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender, fieldAreaData.Center.y - MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender, fieldAreaData.Center.x + MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender, fieldAreaData.Center.y + MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender);
    }
    public void RecalcActiveArea()
    {
        ActiveRect = GetRectForArea(MatchBoardData.ActiveArea);
    }
    /// <summary>
    /// Switches the active area first, so ActiveRect and ActiveAreaData in the UI event already
    /// describe the new area; the UI event goes out at once when animated and after 0.25 seconds
    /// otherwise.
    /// </summary>
    public void MoveCameraToArea(int area, bool animated = true, float moveTime = BOARD_MOVE_TIME, float offsetX = 0f, float offsetY = 0f)
    {
        Vector3 offset = Vector3.zero;
        FieldAreaData fieldAreaData = MatchBoardData.AreaData[area];
        MatchBoardData.PrevArea = MatchBoardData.ActiveArea;
        MatchBoardData.ActiveArea = area;
        RecalcActiveArea();

        EventData changeUIEvent = new EventData("OnChangeBoardUIEvent");
        changeUIEvent.Data["areaIndex"] = area;
        changeUIEvent.Data["UpdateBoardUI"] = true;
        changeUIEvent.Data["BoardType"] = MatchBoardData.ActiveAreaData.BoardType;
        if (animated)
        {
            Singleton<GameManager>.Instance.EventManager.CallOnChangeBoardUIEvent(changeUIEvent);
        }
        else
        {
            LeanTween.delayedCall(0.25f, () => {
                Singleton<GameManager>.Instance.EventManager.CallOnChangeBoardUIEvent(changeUIEvent);
            });
        }

        // The camera aims half a cell lower; HALF_CELL_SIZE is in board units, which are world
        // units times 100, as GetBoardPos and GetCellOnPoint also use.
        offset.y -= MatchConsts.HALF_CELL_SIZE.y / 100f;
        offset.x += offsetX;
        offset.y += offsetY;
        SetBoardValue(BoardValueType.BVT_CameraMovesToBoard, animated ? 1 : 0, moveTime, BoardPos.Zero);
        // Cave areas do not move the main camera; they disable the super map camera instead.
        if (fieldAreaData.BoardType != BoardType.Cave)
        {
            MoveCameraToPos(fieldAreaData.Center, animated, offset, moveTime);
        }
        else
        {
            GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>().enabled = false;
        }

        // Tutorial 51 is armed for 40 accepted swaps when it has not been shown and the new area
        // contains iron bars.
        _tutor51Counter = -1;
        if (!_tutor51Showed && IsBoardContainGrid())
        {
            _tutor51Counter = 40;
        }
    }

    /// <summary>
    /// Scans only the interior of the active rectangle, skipping its first and last rows and
    /// columns; for (6,7,14,17) it checks columns 7 to 13 and rows 8 to 16.
    /// </summary>
    public bool IsBoardContainGrid()
    {
        Vector4 rect = ActiveRect;
        for (int j = (int)rect.y + 1; j < rect.w; j++)
        {
            for (int i = (int)rect.x + 1; i < rect.z; i++)
            {
                var cell = GetCell(i, j);
                if (cell != null && cell.IsIronBars())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Target is the cell's position plus offset, rounded to 0.01 with z fixed at -5; any running
    /// camera tween is cancelled first so only the newest move drives the camera.
    /// </summary>
    public void MoveCameraToPos(BoardPos pos, bool animated = true, Vector3 offset = default(Vector3), float moveTime = BOARD_MOVE_TIME)
    {
        Cell cell = MapData.GetCell(pos);
        Vector3 cameraPos = cell.transform.position + offset;
        cameraPos.x = Mathf.Round(cameraPos.x * 100f) / 100f;
        cameraPos.y = Mathf.Round(cameraPos.y * 100f) / 100f;
        cameraPos.z = -5f;
        if (animated)
        {
            LeanTween.cancel(_camera.gameObject);
            // Animated moves call CameraMovedToBoard when the tween completes; the jump below
            // calls it five seconds later instead.
            LeanTween.move(_camera.gameObject, cameraPos, moveTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(delegate
            {
                CameraMovedToBoard();
            });
        }
        else
        {
            LeanTween.cancel(_camera.gameObject);
            _camera.transform.position = cameraPos;
            LeanTween.delayedCall(5f, () => {
                CameraMovedToBoard();
            });
        }
        NeedSuperMapCameraDrawEvent(true);
        // Strategies receive BVT_CameraMoves with 1 for animated, the move time and the target
        // cell.
        SetBoardValue(BoardValueType.BVT_CameraMoves, animated ? 1 : 0, moveTime, pos);
    }
    /// <summary>
    /// Ends a camera move: tells strategies, tells the super map the camera has stopped, and saves
    /// level progress one second later.
    /// </summary>
    private void CameraMovedToBoard()
    {
        SetBoardValue(BoardValueType.BVT_CameraMovedToBoard);
        NeedSuperMapCameraDrawEvent(false);

        // Covers the intro states for which Init ran AfterIntroOutro at once, running the tutorial
        // checks five seconds after the camera arrives.
        if (Singleton<GameManager>.Instance.Player.IntroOutroState != EIntroOutroState.NotNeeded && Singleton<GameManager>.Instance.Player.IntroOutroState != EIntroOutroState.OutroNeeded)
        {
            LeanTween.delayedCall(5f, () => {
                CheckTutors();
            });
        }
        LeanTween.delayedCall(1f, () => {
            Singleton<GameManager>.Instance.Player.TryToSaveLevelProgression();
        });
    }
    /// <summary>
    /// Wraps past the last area to 0 using AreaData.Count, and MoveCameraToArea looks the index up
    /// in AreaData, so this relies on area keys running from 0 to Count-1; with three areas, area 2
    /// goes to 0.
    /// </summary>
    public void GoToNextArea()
    {
        MatchBoardData.ActiveArea++;
        if (MatchBoardData.ActiveArea >= MatchBoardData.AreaData.Count)
        {
            MatchBoardData.ActiveArea = 0;
        }
        MoveCameraToArea(MatchBoardData.ActiveArea, true, BOARD_MOVE_TIME, 0f, 0f);
    }
    /// <summary>
    /// Returns true only when the swap is accepted: the board is not paused, the match core allows
    /// it, and the board has moves left or is a Challenge, Battle or Cave board.
    /// </summary>
    public bool SwapCell(Cell cell1, Cell cell2)
    {
        if (PauseType != BoardPauseType.BPT_None)
        {
            return false;
        }
        bool canSwap = MatchCore.CanSwap(this, cell1, cell2);
        if (canSwap)
        {
            if (MatchBoardData.MoveCount > 0 || MatchBoardData.ActiveAreaData.BoardType == BoardType.Challenge || MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle || MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave)
            {
                // Chip types are swapped, matched and swapped back, so the cells are unchanged
                // here and the visible exchange is left to the queued CCellSwapAction.
                _lastSelCell = cell1.BoardPos;
                ChipType chipType = cell1.ChipType;
                cell1.ChipType = cell2.ChipType;
                cell2.ChipType = chipType;
                List<Cell> matchedCells = new List<Cell>();
                MatchCore.GetMachedCells(this, matchedCells, true);
                chipType = cell1.ChipType;
                cell1.ChipType = cell2.ChipType;
                cell2.ChipType = chipType;
                // Cells are compared by unique id to see whether either swapped cell takes part in
                // a match anywhere on the board.
                bool swappedCellMatched = matchedCells.Exists((Cell c) => c.GetUniqueId() == cell1.GetUniqueId()) || matchedCells.Exists((Cell c) => c.GetUniqueId() == cell2.GetUniqueId());
                bool glowingSwapped = cell1.IsGlowingChip() || cell2.IsGlowingChip();
                if (glowingSwapped)
                {
                    if (cell1.IsGlowingChip())
                    {
                        JustSwapedCells.Add(cell1);
                    }
                    if (cell2.IsGlowingChip())
                    {
                        JustSwapedCells.Add(cell2);
                    }
                }
                ZAction action = null;
                // A swap with no match through the swapped cells and no glowing chip passes true
                // to the action and spends no move; the other path passes false and uses a move.
                if ((matchedCells.Count == 0 || !swappedCellMatched) && !glowingSwapped)
                {
                    action = new CCellSwapAction(this, cell1, cell2, true, true);
                }
                else
                {
                    MatchHandled = false;
                    UseMove();
                    action = new CCellSwapAction(this, cell1, cell2, false, true);
                    // Makes the next settled battle Refresh end the turn.
                    _changePlayerTriggered = true;
                    if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
                    {
                        if (MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Enemy)
                        {
                            _playerMadeMoveInBattle = false;
                        }
                        else
                        {
                            _playerMadeMoveInBattle = true;
                        }
                    }
                    if (matchedCells.Contains(cell1))
                    {
                        JustSwapedCells.Add(cell1);
                    }
                    if (matchedCells.Contains(cell2))
                    {
                        JustSwapedCells.Add(cell2);
                    }
                    // Each matching swap adds the time since the previous one; walking back from
                    // the newest gap, once the sum passes five seconds every older entry is
                    // dropped. For gaps 3, 1, 2, 1.5 and a new 2, the sum exceeds five at 2,
                    // leaving 2, 1.5, 2.
                    if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.MakeXMatchesIn5Seconds].Completed)
                    {
                        float secondsSincePrevious = _makeXMatchesIn5SecondsCurrent;
                        _makeXMatchesIn5SecondsCurrent = 0f;
                        _makeXMatchesIn5SecondsTimes.Add(secondsSincePrevious);
                        float summedGaps = 0f;
                        for (int i = _makeXMatchesIn5SecondsTimes.Count - 1; i > 0; i--)
                        {
                            summedGaps += _makeXMatchesIn5SecondsTimes[i];
                            if (summedGaps > 5f)
                            {
                                for (int j = i - 1; j >= 0; j--)
                                {
                                    _makeXMatchesIn5SecondsTimes.RemoveAt(j);
                                }
                                break;
                            }
                        }
                        // The trophy is reported when the count equals the trophy's parameter
                        // exactly, so a longer streak does not report it again.
                        if (_makeXMatchesIn5SecondsTimes.Count == Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatchesIn5Seconds].Param)
                        {
                            Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.MakeXMatchesIn5Seconds, Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatchesIn5Seconds].Param, false);
                        }
                    }
                }
                AddParalelAction(action);
                // Any selection ends once a swap is accepted, whether or not it matched.
                _selCell = null;
                if (_selectAction != null)
                {
                    _selectAction.SetComplete();
                    _selectAction = null;
                }

                // Tutors
                if (!_tutor51Showed && _tutor51Counter > 0)
                {
                    _tutor51Counter--;
                    if (_tutor51Counter == 0)
                    {
                        _tutor51Showed = true;
                        _tutor51Counter = -1;
                        Singleton<GameManager>.Instance.ShowTutorial("51", false);
                    }
                }

                // The countdowns below advance on every accepted swap, matching or not.
                if (_tutor2Counter > 0)
                {
                    _tutor2Counter--;
                    if (_tutor2Counter == 0)
                    {
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("2", 0.1f, false);
                        _tutor2Counter = -1;
                    }
                }
                if (_tutor4Counter > 0)
                {
                    _tutor4Counter--;
                    if (_tutor4Counter == 0)
                    { 
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("4", 0.1f, false);
                        _tutor4Counter = -1;
                    }
                }
                // Shows tutorials 5 and 6 if either is still unshown; both flags are true after
                // these steps, so tutorial 50 is set for the next level whenever it has not been
                // shown.
                if (_tutor5_6Counter > 0)
                {
                    _tutor5_6Counter--;
                    if (_tutor5_6Counter == 0)
                    {
                        var showed5 = Singleton<GameManager>.Instance.Player.IsTutorialShowed("5");
                        var showed6 = Singleton<GameManager>.Instance.Player.IsTutorialShowed("6");
                        if (!showed5)
                        {
                            showed5 = true;
                            Singleton<GameManager>.Instance.ShowTutorialDelayed("5", 0.1f, false);
                        }
                        if (!showed6)
                        {
                            showed6 = true;
                            Singleton<GameManager>.Instance.ShowTutorialDelayed("6", 0.1f, false);
                        }
                        if (showed5 && showed6 && !Singleton<GameManager>.Instance.Player.IsTutorialShowed("50"))
                        {
                            Singleton<GameManager>.Instance.Player.Tutor_50_level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber + 1;
                        }
                        _tutor5_6Counter = -1;
                    }
                }
                if (_tutor7Counter > 0)
                {
                    _tutor7Counter--;
                    if (_tutor7Counter == 0)
                    { 
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("7", 0.1f, false);
                        _tutor7Counter = -1;
                    }
                }
                // The level- and area-bound counters only advance while the player is on that
                // level and area, so swaps elsewhere do not bring them closer.
                if (_tutor10Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_10 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_10)
                {
                    _tutor10Counter--;
                    if (_tutor10Counter == 0)
                    { 
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("10", 0.1f, false);
                        _tutor10Counter = -1;
                    }
                }
                if (_tutor12Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_12 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_12)
                {
                    _tutor12Counter--;
                    if (_tutor12Counter == 0)
                    { 
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("12", 0.1f, false);
                        _tutor12Counter = -1;
                    }
                }
                if (_tutor13Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_13 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_13)
                {
                    _tutor13Counter--;
                    if (_tutor13Counter == 0)
                    { 
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("13", 0.1f, false);
                        _tutor13Counter = -1;
                    }
                }
                if (_tutor39Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_39 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_39)
                {
                    _tutor39Counter--;
                    if (_tutor39Counter == 0)
                    {
                        ShowTutor39();
                        _tutor39Counter = -1;
                    }
                }
                if (_tutor48Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_48 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_48)
                {
                    _tutor48Counter--;
                    if (_tutor48Counter == 0)
                    {
                        ShowTutor48();
                        _tutor48Counter = -1;
                    }
                }
                if (_tutor52Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_52 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_52)
                {
                    _tutor52Counter--;
                    if (_tutor52Counter == 0)
                    { 
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("52", 0.1f, false);
                        _tutor52Counter = -1;
                    }
                }

                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Disables tutorial 51 and, one second later, re-arms it for 40 swaps if the active area then
    /// contains iron bars.
    /// </summary>
    public void ResetTutor51Counter()
    {
        if (!_tutor51Showed)
        {
            _tutor51Counter = -1;
            LeanTween.delayedCall(1f, () => {
                if (IsBoardContainGrid())
                {
                    _tutor51Counter = 40;
                }
                else
                {
                    _tutor51Counter = -1;
                }
            });
        }
    }

    /// <summary>
    /// Normal boards spend a move unless relaxed mode is on and raise the moves event; cave and
    /// battle boards only count moves, and other board types record nothing.
    /// </summary>
    public void UseMove()
    {
        if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            if (!Singleton<GameManager>.Instance.Player.RelaxedMode)
            {
                MatchBoardData.MoveCount--;
                MatchBoardData.MovesUsed++;
                Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
            }
        }
        else if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave)
        {
            MatchBoardData.MovesUsedCave++;
        }
        else if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
        {
            MatchBoardData.MovesUsedBattle++;
        }
    }
    public void ResetCascadeCounter()
    {
        _cascadeCounter = 0;
    }
    /// <summary>
    /// Strategies handle the match first; the sound index is the cascade count capped at 8, so the
    /// third cascade plays match_create_3 and the tenth match_create_8.
    /// </summary>
    public void OnMatch(RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnMatch(this, type, lastCell, aDellCell);
        }
        _cascadeCounter++;
        MusicManager.playSound("match_create_" + Mathf.Min(_cascadeCounter, 8));
    }
    /// <summary>
    /// Works in two phases: the first call pauses input and sets GBS_BlowingAllBeforeFinish, then
    /// blows any bombs or amphoras, or with none calls itself again. A call in that state with no
    /// bombs left checks the badges and, for BVT_AllLevelStuffCleared, sets the win and sends the
    /// command after an action with time argument 0.7f.
    /// </summary>
    public void FinishLevel(BoardValueType finishCommand)
    {
        MatchBoardData.BadgeStatistic.Finished = true;
        MouseState.MouseDown(Vector2.zero, 1);
        EventData ed = new EventData("OnFreePowerUpClickedEvent");
        ed.Data["FinishLevel"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(ed);

        // Because the no-bomb path calls FinishLevel again, the power-up and goal popup events
        // above are raised on both calls.
        if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
        {
            EventData ed2 = new EventData("OnShowGoalAchievedPopup");
            ed2.Data["HideButton"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(ed2);
        }
        _finishBoardCommand = finishCommand;
        bool hasBombs = MatchCore.IsFieldContainsBombsOrAmphoras(this);
        if (BoardState == GameBoardState.GBS_BlowingAllBeforeFinish && !hasBombs)
        {
            MatchBoardData.CheckBadge(this, true);
            PauseType = BoardPauseType.BPT_Input;
            if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
            {
                BoardState = GameBoardState.GBS_Win;
                Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;

                AddParalelAction(new ExecuteAction(delegate {
                    SetBoardValue(finishCommand);
                }, 0.7f));
            }
        }
        else
        {
            BoardState = GameBoardState.GBS_BlowingAllBeforeFinish;
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
            PauseType = BoardPauseType.BPT_Input;
            if (hasBombs)
            {
                MatchCore.BlowAllBombsBeforeFinish(this);
            }
            else
            {
                FinishLevel(_finishBoardCommand);
            }
        }
    }
    /// <summary>
    /// Normal boards reshuffle only the active rectangle, with its greatest row and column
    /// excluded; other board types reshuffle the whole map.
    /// </summary>
    private void ReshuffleChips()
    {
        if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            for (int i = (int)ActiveRect.x; i < ActiveRect.z; i++)
            {
                for (int j = (int)ActiveRect.y; j < ActiveRect.w; j++)
                {
                    GenerateNewChipForReshuffle(i, j);
                }
            }
        }
        else
        {
            for (int y = 0; y < BoardSize.y; y++)
            {
                for (int x = 0; x < BoardSize.x; x++)
                {
                    GenerateNewChipForReshuffle(x, y);
                }
            }
        }
    }
    /// <summary>
    /// Reshuffles up to five times until the match core finds a possible match of at least two
    /// cells, then queues a new-chip animation for each eligible cell in the active rectangle and
    /// unpauses the board even if all five tries failed.
    /// </summary>
    public void Reshuffle()
    {
        bool tooFewMatches = false;
        int tries = 0;
        do
        {
            ReshuffleChips();
            List<Cell> aDellCell = new List<Cell>();
            MatchCore.GetCanMatch(this, aDellCell, ActiveRect, false);
            tooFewMatches = aDellCell.Count < 2;
            tries++;
        }
        while (tooFewMatches && tries < 5);
        for (int y = (int)ActiveRect.y; y < ActiveRect.w; y++)
        {
            for (int x = (int)ActiveRect.x; x < ActiveRect.z; x++)
            {
                Cell cell = GetCell(x, y);
                if (cell != null && cell.IsChip() && (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle) && !cell.IsGem() && !cell.IsGemBlockerKey() && cell.ChipGameObject != null)
                {
                    AddParalelAction(new NewCellAction(this, cell.ChipType, cell, MatchConsts.NewCellOffset.y, false));
                }
            }
        }
        PauseType = BoardPauseType.BPT_None;
    }
    /// <summary>
    /// Only plain or obstacle cells holding an ordinary chip with a game object get a new type;
    /// gems and gem blocker keys keep theirs.
    /// </summary>
    private void GenerateNewChipForReshuffle(int col, int row)
    {
        Cell cell = GetCell(col, row);
        if (cell != null && cell.IsChip() && (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle) && !cell.IsGem() && !cell.IsGemBlockerKey() && cell.ChipGameObject != null)
        {
            cell.ChipType = MatchCore.GetNextChipId(this, col, row, cell.AreaIndex);
            cell.UpdateChipObject();
        }
    }
    /// <summary>
    /// Temporarily makes areaBoard the active area so the match core and ActiveRect work on it, and
    /// restores the previous area and rectangle at the end; the end-of-move checks only run when
    /// areaBoard was already active.
    /// </summary>
    public void Refresh(int areaBoard)
    {
        int activeArea = MatchBoardData.ActiveArea;
        bool isActiveArea = areaBoard == activeArea;
        MatchBoardData.ActiveArea = areaBoard;
        RecalcActiveArea();
        List<Cell> matchedCells = new List<Cell>();
        if (MatchCore != null)
        {
            MatchCore.CheckBoard(this, matchedCells);
        }
        // Any match starts or continues a cascade; a human-triggered refresh also marks the swap's
        // match as handled.
        if (matchedCells.Count > 0)
        {
            OnMatch(RefreshType, _lastSelCell, matchedCells);
            if (RefreshType == RefreshType.RT_Humman)
            {
                MatchHandled = true;
            }
        }
        else if (FallCellAction.FallCount == 0 && isActiveArea)
        {
            MatchBoardData.CheckBadge(this, true);
            BadgeStatistic badgeStatistic = MatchBoardData.ActiveAreaData.BadgeStatistic;
            // Badge or level-tile triggers are consumed here and turned into one
            // UpdateBoardStatistic call with the level-tile check on.
            if (badgeStatistic.TriggeredBadge || badgeStatistic.TriggeredLevelTilesCleared)
            {
                if (badgeStatistic.TriggeredBadge)
                {
                    badgeStatistic.TriggeredBadge = false;
                }
                if (badgeStatistic.TriggeredLevelTilesCleared)
                {
                    badgeStatistic.TriggeredLevelTilesCleared = false;
                }
                UpdateBoardStatistic(true);
            }
            // Continues a finish in progress: it finishes when no bombs are left, otherwise it
            // blows the next ones and comes back on a later refresh.
            if (BoardState == GameBoardState.GBS_BlowingAllBeforeFinish)
            {
                if (!MatchCore.IsFieldContainsBombsOrAmphoras(this))
                {
                    FinishLevel(_finishBoardCommand);
                }
                else
                {
                    MatchCore.BlowAllBombsBeforeFinish(this);
                }
            }
            else if (MatchBoardData.BadgeStatistic.AllCleared)
            {
                if (MatchBoardData.BadgeStatistic.CaveState != ECaveState.Completed)
                {
                    MatchBoardData.BadgeStatistic.AllCleared = false;
                    MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
                }
                else if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
                {
                    MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
                    MatchBoardData.BadgeStatistic.AllCleared = false;
                    FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
                }
            }
            else if (MatchBoardData.BadgeStatistic.ClearedLevelTiles >= MatchBoardData.BadgeStatistic.TotalLevelTiles && BoardState == GameBoardState.GBS_Play)
            {
                if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
                {
                    BoardState = GameBoardState.GBS_LevelTilesCleared;
                    SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
                }
            }
            else if (_cascadeCounter > 0)
            {
                SetBoardValue(BoardValueType.BVT_CascadesFinished);
                // Out of moves counts only on boards that use moves, in play or
                // level-tiles-cleared state, and while unpaused; for example MoveCount 0 on a
                // Normal board in GBS_Play fails the level.
                if (MatchBoardData.MoveCount <= 0 && MatchBoardData.ActiveAreaData.BoardType != BoardType.Challenge && MatchBoardData.ActiveAreaData.BoardType != BoardType.Battle && MatchBoardData.ActiveAreaData.BoardType != BoardType.Cave && (BoardState == GameBoardState.GBS_Play || BoardState == GameBoardState.GBS_LevelTilesCleared) && PauseType == BoardPauseType.BPT_None)
                {
                    if (BoardState == GameBoardState.GBS_Play)
                    {
                        MouseState.MouseDown(Vector2.zero, 1);
                        EventData ed = new EventData("OnFreePowerUpClickedEvent");
                        ed.Data["FinishLevel"] = true;
                        Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(ed);
                        MusicManager.playSound("ran_out_of_moves");
                        BoardState = GameBoardState.GBS_Failed;
                        AddParalelAction(new ExecuteAction(delegate
						{
							SetBoardValue(BoardValueType.BVT_OutOfMoves);
						}, 0.7f));
                    }
                    else if (BoardState == GameBoardState.GBS_LevelTilesCleared)
                    {
                        // With level tiles cleared, running out of moves finishes the level only
                        // if the cave was visited or completed.
                        if (MatchBoardData.BadgeStatistic.CaveState == ECaveState.Visited || MatchBoardData.BadgeStatistic.CaveState == ECaveState.Completed)
                        {
                            FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
                        }
                    }
                }
                _cascadeCounter = 0;
            }
            // A Challenge board is won when no cell in the active rectangle, greatest row and
            // column excluded, holds a chip; the loops stop at the first chip found.
            if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Challenge)
            {
                bool noChipsLeft = true;
                for (int i = (int)ActiveRect.x; i < ActiveRect.z && noChipsLeft; i++)
                {
                    for (int j = (int)ActiveRect.y; j < ActiveRect.w && noChipsLeft; j++)
                    {
                        Cell cell = GetCell(i, j);
                        if (cell != null && cell.IsChip())
                        {
                            noChipsLeft = false;
                        }
                    }
                }
                if (noChipsLeft)
                {
                    PauseType = BoardPauseType.BPT_Input;
                    BoardState = GameBoardState.GBS_Win;
                    AddParalelAction(new ExecuteAction(delegate
					{
						SetBoardValue(BoardValueType.BVT_AllChipsCleared);
					}, 1f));
                }
            }
            else if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle && _prevFallCount != 0)
            {
                if (MatchCore.IsFieldContainsBombsOrAmphoras(this))
                {
                    MatchCore.BlowAllBombsBeforeFinish(this);
                }
                else if (_changePlayerTriggered)
                {
                    EventData ed2 = new EventData("OnEndBattleTurn");
                    Singleton<GameManager>.Instance.EventManager.CallOnEndBattleTurn(ed2);
                    _changePlayerTriggered = false;
                }
                else if (MatchBoardData.ActiveAreaData.BattleData.IsPlayerMovesAgain())
                {
                    MatchBoardData.ActiveAreaData.BattleData.AllowExit();
                }
            }
        }
        // RefreshType and the fall count are recorded only for the active area, so refreshes of
        // other areas do not disturb the battle check.
        if (isActiveArea)
        {
            RefreshType = RefreshType.RT_None;
            _prevFallCount = FallCellAction.FallCount;
        }
        MatchBoardData.ActiveArea = activeArea;
        RecalcActiveArea();
    }
    public void PreRefresh()
    {
    }
    /// <summary>
    /// Order each call: pointer tracking, area refreshes, match core, strategies, cell animations,
    /// then action queues, with the pause type able to skip the middle part or the queues.
    /// </summary>
    public void Update(float dt)
    {
        // The trophy timer uses Time.deltaTime, not dt, so it follows frame time whatever dt is
        // passed.
        _makeXMatchesIn5SecondsCurrent += Time.deltaTime;
        Cell cellOnPoint = GetCellOnPoint(MousePos);
        // Sends leave for the old cell and enter for the new one only when the cell under the
        // pointer changes; hover animations play only on unlocked, enabled chips without ice or
        // chain while no button is held.
        if (cellOnPoint != CellOnMouse)
        {
            if (CellOnMouse != null && CellOnMouse != cellOnPoint)
            {
                SetBoardValue(BoardValueType.BVT_OnCellMouseLeave, 0, 0f, CellOnMouse.BoardPos);
                if (!CellOnMouse.Locked && CellOnMouse.Enabled && CellOnMouse.IsChip() && !CellOnMouse.IsIce() && !CellOnMouse.IsChain() && !MousePressed)
                {
                    if (CellOnMouse.MouseOverAction != null)
                    {
                        CellOnMouse.MouseOverAction.SetComplete();
                    }
                    AddParalelAction(new MouseLeaveCellAction(CellOnMouse));
                }
            }
            CellOnMouse = cellOnPoint;
            if (cellOnPoint != null)
            {
                if (!cellOnPoint.Locked && cellOnPoint.Enabled && cellOnPoint.IsChip() && !cellOnPoint.IsIce() && !cellOnPoint.IsChain() && !MousePressed)
                {
                    if (cellOnPoint.MouseOverAction != null)
                    {
                        cellOnPoint.MouseOverAction.SetComplete();
                    }
                    if (!MousePressed)
                    {
                        AddParalelAction(new MouseEnterCellAction(cellOnPoint));
                    }
                }
                SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0f, cellOnPoint.BoardPos);
            }
            else
            {
                // A pointer off the board reports enter at (-1,-1).
                SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0f, new BoardPos(-1, -1));
            }
        }
        if (PauseType != BoardPauseType.BPT_Strategys)
        {
            int activeArea = MatchBoardData.ActiveArea;
            // While chips fall the active area is refreshed every frame even without a request,
            // and it is skipped here when scheduled so it is not refreshed twice.
            if (!_refreshBoardSchedule.Contains(activeArea) && FallCellAction.FallCount > 0)
            {
                Refresh(activeArea);
            }
            foreach (int area in _refreshBoardSchedule)
            {
                Refresh(area);
            }
            // Refresh may schedule new areas through SetMustRefresh while this loop runs over the
            // set.
            _refreshBoardSchedule.Clear();
            if (MatchCore != null)
            {
                MatchCore.Update(this, dt);
            }
            foreach (IBoardStrategy strategy in _strategiesList)
            {
                strategy.Update(this, dt);
            }
            // Unlike the other rectangle scans these bounds are inclusive and start one row above
            // the top; for (6,7,14,17) it animates columns 6 to 14 and rows 6 to 17.
            for (int x = (int)ActiveRect.x; x <= ActiveRect.z; x++)
            {
                for (int y = (int)ActiveRect.y - 1; y <= ActiveRect.w; y++)
                {
                    Cell cell = GetCell(x, y);
                    if (cell != null)
                    {
                        cell.UpdateAnimations(dt);
                    }
                }
            }
        }
        if (PauseType != BoardPauseType.BPT_Actions)
        {
            UpdateActions(dt);
            PowerUpWorker.UpdateActions(dt);
        }
    }
    /// <summary>
    /// Bounds are inclusive on all four sides, matching ActiveRect as built by GetRectForArea.
    /// </summary>
    public bool IsCellInActiveRect(Cell cell)
    {
        BoardPos boardPos = cell.BoardPos;
        return boardPos.x >= ActiveRect.x && boardPos.x <= ActiveRect.z && boardPos.y >= ActiveRect.y && boardPos.y <= ActiveRect.w;
    }
    public void AddBoardStrategy(IBoardStrategy strategy)
    {
        _strategiesList.Add(strategy);
    }

    /// <summary>
    /// Viewport coordinates from 0 to 1 are scaled to the canvas size and shifted by the pivot; on
    /// a 1080 by 1920 canvas with pivot 0.5, the viewport centre becomes (0,0).
    /// </summary>
    public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
    {
        Vector3 pos = _camera.WorldToViewportPoint(localPos);
        RectTransform rt = _canvas.GetComponent<RectTransform>();
        pos.x *= rt.rect.width;
        pos.y *= rt.rect.height;
        pos.x -= rt.rect.width * rt.pivot.x;
        pos.y -= rt.rect.height * rt.pivot.y;
        return pos;
    }
    private void NeedSuperMapCameraDrawEvent(bool cameraMoves)
    {
        EventData ed = new EventData("OnNeedCameraDraw");
        ed.Data["dirty"] = true;
        if (cameraMoves)
        {
            ed.Data["cameraMoves"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnNeedCameraDraw(ed);
    }
    /// <summary>
    /// Camera position in board units, world units times 100; zero when no camera is set.
    /// </summary>
    public Vector3 GetBoardPos()
    {
        if (_camera != null)
        {
            return _camera.transform.position * 100f;
        }
        return Vector3.zero;
    }
    public ChipType GetRandomChipForCell(Cell cell)
    {
        return MatchCore.GetNextChipId(this, cell.BoardPos.x, cell.BoardPos.y, cell.AreaIndex);
    }
    /// <summary>
    /// Returns Reserved for a missing cell or one without a chip; the cell test uses Unity's object
    /// truth check, which also fails for destroyed objects.
    /// </summary>
    public ChipType GetCellId(int x, int y)
    {
        Cell cell = GetCell(x, y);
        if (cell && cell.IsChip())
        {
            return cell.ChipType;
        }
        return ChipType.Reserved;
    }
    public Cell GetCell(int x, int y)
    {
        return MapData.GetCell(x, y);
    }
    public Cell GetCell(BoardPos pos)
    {
        return MapData.GetCell(pos);
    }
    /// <summary>
    /// World position times 100 gives board units; adding half a cell and flipping y, then dividing
    /// by cell size and truncating, gives column and row, with y growing downward on the board.
    /// </summary>
    public Cell GetCellOnPoint(Vector2 pos)
    {
        Vector3 vector = _camera.ScreenToWorldPoint(pos) * 100f;
        vector.x += MatchConsts.HALF_CELL_SIZE.x;
        vector.y *= -1f;
        vector.y -= MatchConsts.HALF_CELL_SIZE.y;
        vector.x /= MatchConsts.CELL_SIZE.x;
        vector.y /= MatchConsts.CELL_SIZE.y;
        return GetCell((int)vector.x, (int)vector.y);
    }
    public Cell GetSelectCell()
    {
        return _selCell;
    }
    /// <summary>
    /// An area of -1 means the active area; a pending RT_Humman refresh type is kept so a later
    /// normal request cannot hide that the player caused it.
    /// </summary>
    public void SetMustRefresh(int boardArea = -1, RefreshType type = RefreshType.RT_Normal)
    {
        if (boardArea == -1)
        {
            boardArea = MatchBoardData.ActiveArea;
        }
        if (RefreshType != RefreshType.RT_Humman)
        {
            RefreshType = type;
        }
        _refreshBoardSchedule.Add(boardArea);
    }
    public void SetBoardValue(BoardValueType type)
    {
        SetBoardValue(type, 0, 0f, BoardPos.Zero);
    }
    /// <summary>
    /// Broadcasts the value to every strategy in the order they were added; the board itself keeps
    /// nothing.
    /// </summary>
    public void SetBoardValue(BoardValueType type, int id, float value, BoardPos boardPos)
    {
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnSetValue(this, type, id, value, boardPos);
        }
    }
    /// <summary>
    /// While paused, returns false and leaves the selection as it was; otherwise a cell the match
    /// core accepts replaces the selection and its highlight, and a refused one clears both.
    /// </summary>
    public bool SetSelectCell(Cell cell)
    {
        if (PauseType != BoardPauseType.BPT_None)
        {
            return false;
        }
        if (MatchCore != null && MatchCore.CanSelect(this, cell))
        {
            _selCell = cell;
            if (_selectAction != null)
            {
                _selectAction.SetComplete();
                _selectAction = null;
            }
            if (_selCell)
            {
                _selectAction = new DefaultSelectCellAction(_selCell);
                AddParalelAction(_selectAction);
            }
            return true;
        }
        _selCell = null;
        if (_selectAction != null)
        {
            _selectAction.SetComplete();
            _selectAction = null;
        }
        return false;
    }
    /// <summary>
    /// Saves only while the level is still being played; the saved data is reset before strategies
    /// receive BVT_SaveLevel.
    /// </summary>
    public void SaveCurrentLevel()
    {
        if (BoardState != GameBoardState.GBS_Win && BoardState != GameBoardState.GBS_Failed && BoardState != GameBoardState.GBS_BlowingAllBeforeFinish)
        {
            Singleton<GameManager>.Instance.Player.SavedLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
            Singleton<GameManager>.Instance.Player.SavedLevelData = new SavedLevelData();
            SetBoardValue(BoardValueType.BVT_SaveLevel);
        }
    }
    /// <summary>
    /// Any value other than 1 hides the hint.
    /// </summary>
    public void ShowHintForTutor8(int show)
    {
        if (show == 1)
        {
            ShowHintForTutor8();
        }
        else
        {
            HideHintForTutor8();
        }
    }
    /// <summary>
    /// The effect gets a fixed name so HideHintForTutor8 can find it under the cell; showing twice
    /// creates two effects and one hide removes only the first found.
    /// </summary>
    private void ShowHintForTutor8()
    {
        Cell cell = GetCell(Consts.TUTOR_8_CELL_X, Consts.TUTOR_8_CELL_Y);
        GameObject effect = MatchAnimFabrik.InstantiateBoardEffect("BaseTile_tutor_8_outlinr", cell.gameObject);
        effect.name = "tutor_8_effect";
    }
    private void HideHintForTutor8()
    {
        Cell cell = GetCell(Consts.TUTOR_8_CELL_X, Consts.TUTOR_8_CELL_Y);
        Transform effect = cell.transform.Find("tutor_8_effect");
        if (effect != null)
        {
            UnityEngine.Object.Destroy(effect.gameObject);
        }
    }
    /// <summary>
    /// Whether tutorial 51 was shown, and its swap countdown with -1 for inactive.
    /// </summary>
    private bool _tutor51Showed;
    private int _tutor51Counter;
    public bool IsPlayerMadeMoveInBattle()
    {
        return _playerMadeMoveInBattle;
    }
    public void SetPlayerMadeMoveInBattle(bool b)
    {
        _playerMadeMoveInBattle = b;
    }
    /// <summary>
    /// Applies the player's show-animations setting to every chip that belongs to an area.
    /// </summary>
    public void UpdateAnimationsShowing()
    {
        bool showAnimations = Singleton<GameManager>.Instance.Player.ShowAnimations;
        for (int i = 0; i < BoardSize.y; i++)
        {
            for (int j = 0; j < BoardSize.x; j++)
            {
                Cell cell = MapData.GetCell(j, i);
                if (cell.AreaIndex >= 0 && cell.IsChip())
                {
                    cell.UpdateAnimationShowing(showAnimations);
                }
            }
        }
    }
    /// <summary>
    /// With global true, requires the cave visited or completed, every battle finished and every
    /// non-cave area fully cleared. With global false, scans the interior of the active rectangle
    /// and fails on a cave entrance while the cave is unfinished, or on any blocker, ice, chain,
    /// gem, key, crate, fog or tile.
    /// </summary>
    public bool IsClearedAll(bool global)
    {
        bool caveVisited = MatchBoardData.BadgeStatistic.CaveState == ECaveState.Visited || MatchBoardData.BadgeStatistic.CaveState == ECaveState.Completed;
        if (global && !caveVisited)
        {
            return false;
        }
        if (global)
        {
            bool allCleared = true;
            foreach (KeyValuePair<int, FieldAreaData> area in MatchBoardData.AreaData)
            {
                if (area.Value.BoardType == BoardType.Battle)
                {
                    if (!area.Value.BattleData.Finished)
                    {
                        allCleared = false;
                    }
                }
                else if (area.Value.BoardType != BoardType.Cave && !area.Value.BadgeStatistic.AllCleared)
                {
                    allCleared = false;
                    break;
                }
            }
            return allCleared;
        }
        bool caveCompleted = MatchBoardData.BadgeStatistic.CaveState == ECaveState.Completed;
        Vector4 activeRect = ActiveRect;
        for (int j = (int)activeRect.y + 1; j < activeRect.w; j++)
        {
            for (int i = (int)activeRect.x + 1; i < activeRect.z; i++)
            {
                var cell = GetCell(i, j);
                if (cell != null)
                {
                    if (!caveCompleted && cell.CellType == CellType.CT_SecretCaveEntrance)
                    {
                        return false;
                    }
                    if (cell.IsBlocker() || cell.IsIce() || cell.IsChain() || cell.IsGem() || cell.IsGemBlockerKey() || cell.IsCrate() || cell.CellType == CellType.CT_Fog || cell.TileType > TileType.TT_None)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns ice cells from the interior of the active rectangle, row by row from the top and
    /// left to right within each row.
    /// </summary>
    public List<Cell> FindAllIceCellsOnBoard()
    {
        List<Cell> result = new List<Cell>();
        Vector4 activeRect = ActiveRect;
        for (int j = (int)activeRect.y + 1; j < activeRect.w; j++)
        {
            for (int i = (int)activeRect.x + 1; i < activeRect.z; i++)
            {
                var cell = GetCell(i, j);
                if (cell != null)
                {
                    if (cell.IsIce())
                    {
                        result.Add(cell);
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Same interior scan and order as FindAllIceCellsOnBoard, for any cell type; a null MapData is
    /// logged before the scan.
    /// </summary>
    public List<Cell> FindAllCellsOnBoardWithType(CellType cellType)
    {
        List<Cell> result = new List<Cell>();
        Vector4 activeRect = ActiveRect;
        if (MapData == null)
        {
            Debug.LogError("MapData = null!!");
        }
        for (int j = (int)activeRect.y + 1; j < activeRect.w; j++)
        {
            for (int i = (int)activeRect.x + 1; i < activeRect.z; i++)
            {
                Cell cell = this.GetCell(i, j);
                if (cell != null)
                {
                    if (cell.CellType == cellType)
                    {
                        result.Add(cell);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Handles only signals whose id is -42; the arrow_to value picks the target, and each arrow is
    /// created once and shown again while it exists.
    /// </summary>
    private void OnTutorSignalEvent(EventData e)
    {
        int id = (int)e.Data["id"];
        if (id != -42)
        {
            return;
        }
        string arrowTo = (string)e.Data["arrow_to"];
        if (arrowTo == "39")
        {
            if (_arrowAtIce_39 == null)
            {
                List<Cell> list = this.FindAllIceCellsOnBoard();
                // The arrow hangs under the first ice cell found in the interior scan, so at least
                // one must exist.
                var parent = list[0].transform;
                _arrowAtIce_39 = Tutor.CreateArrow(false, parent);
                _arrowAtIce_39.gameObject.name = "arrow_at_ice";
                _arrowAtIce_39.transform.localPosition = new Vector3(0.6f, 0f, -1f);
                _arrowAtIce_39.SetFromRightToLeft();
                _arrowAtIce_39.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                _arrowAtIce_39.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
            }
            _arrowAtIce_39.ShowArrow();
        }
        else if (arrowTo == "42")
        {
            if (_arrowAtWeb_42 == null)
            {
                List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_SpiderWeb);
                var parent = list[0].transform;
                _arrowAtWeb_42 = Tutor.CreateArrow(false, parent);
                _arrowAtWeb_42.gameObject.name = "arrow_at_web";
                _arrowAtWeb_42.transform.localPosition = new Vector3(0.6f, 0f, -1f);
                _arrowAtWeb_42.SetFromRightToLeft();
                _arrowAtWeb_42.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                _arrowAtWeb_42.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
            }
            _arrowAtWeb_42.ShowArrow();
        } 
        else if (arrowTo == "45")
        {
            if (_arrowAtBlocker_45 == null)
            {
                List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_GemBlocker);
                var parent = list[0].transform;
                _arrowAtBlocker_45 = Tutor.CreateArrow(false, parent);
                _arrowAtBlocker_45.gameObject.name = "arrow_at_blocker";
                _arrowAtBlocker_45.transform.localPosition = new Vector3(0.6f, 0f, -1f);
                _arrowAtBlocker_45.SetFromRightToLeft();
                _arrowAtBlocker_45.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                _arrowAtBlocker_45.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
            }
            _arrowAtBlocker_45.ShowArrow();
        }
        else if (arrowTo == "48")
        {
            if (_arrowAtFog_48 == null)
            {
                List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_Fog);
                var parent = list[0].transform;
                _arrowAtFog_48 = Tutor.CreateArrow(false, parent);
                _arrowAtFog_48.gameObject.name = "arrow_at_fog";
                _arrowAtFog_48.transform.localPosition = new Vector3(-0.8f, 0f, -1f);
                _arrowAtFog_48.SetFromLeftToRight();
                _arrowAtFog_48.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                _arrowAtFog_48.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
            }
            _arrowAtFog_48.ShowArrow();
        }
        else if (arrowTo == "49")
        {
            if (_arrowAtGrid_49 == null)
            {
                List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_IronBars);
                // Iron bars use the last cell found rather than the first.
                var parent = list[list.Count - 1].transform;
                _arrowAtGrid_49 = Tutor.CreateArrow(false, parent);
                _arrowAtGrid_49.gameObject.name = "arrow_at_grid";
                _arrowAtGrid_49.transform.localPosition = new Vector3(0.6f, 0f, -1f);
                _arrowAtGrid_49.SetFromRightToLeft();
                _arrowAtGrid_49.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                _arrowAtGrid_49.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
            }
            _arrowAtGrid_49.ShowArrow();
        }
    }

    /// <summary>
    /// Shows tutorial 39 only on Normal boards with ice in the active rectangle, and only if not
    /// shown before.
    /// </summary>
    private void ShowTutor39()
    {
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("39") && MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            List<Cell> list = this.FindAllIceCellsOnBoard();
            if (list.Count > 0)
            {
                Singleton<GameManager>.Instance.ShowTutorial("39", false);
            }
        }
    }
    /// <summary>
    /// Hides the arrow and destroys it after 0.6 seconds, then clears the field so the next signal
    /// creates a new one.
    /// </summary>
    private void TryHideArrowAtIce_39()
    {
        if (_arrowAtIce_39 != null)
        {
            _arrowAtIce_39.HideArrow();
            UnityEngine.Object.Destroy(_arrowAtIce_39.gameObject, 0.6f);
        }
        _arrowAtIce_39 = null;
    }

    private void ShowTutor42()
    {
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("42") && MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_SpiderWeb);
            if (list.Count > 0)
            {
                Singleton<GameManager>.Instance.ShowTutorial("42", false);
            }
        }
    }
    private void TryHideArrowAtWeb_42()
    {
        if (_arrowAtWeb_42 != null)
        {
            _arrowAtWeb_42.HideArrow();
            UnityEngine.Object.Destroy(_arrowAtWeb_42.gameObject, 0.6f);
        }
        _arrowAtWeb_42 = null;
    }

    private void ShowTutor45()
    {
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("45") && MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_GemBlocker);
            if (list.Count > 0)
            {
                Singleton<GameManager>.Instance.ShowTutorial("45", false);
            }
        }
    }
    private void TryHideArrowAtBlocker_45()
    {
        if (_arrowAtBlocker_45 != null)
        {
            _arrowAtBlocker_45.HideArrow();
            UnityEngine.Object.Destroy(_arrowAtBlocker_45.gameObject, 0.6f);
        }
        _arrowAtBlocker_45 = null;
    }

    private void ShowTutor48()
    {
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("48") && MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_Fog);
            if (list.Count > 0)
            {
                Singleton<GameManager>.Instance.ShowTutorial("48", false);
            }
        }
    }
    private void TryHideArrowAtFog_48()
    {
        if (_arrowAtFog_48 != null)
        {
            _arrowAtFog_48.HideArrow();
            UnityEngine.Object.Destroy(_arrowAtFog_48.gameObject, 0.6f);
        }
        _arrowAtFog_48 = null;
    }

    private void ShowTutor49()
    {
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("49") && MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
        {
            List<Cell> list = this.FindAllCellsOnBoardWithType(CellType.CT_IronBars);
            if (list.Count > 0)
            {
                Singleton<GameManager>.Instance.ShowTutorial("49", false);
            }
        }
    }
    private void TryHideArrowAtGrid_49()
    {
        if (_arrowAtGrid_49 != null)
        {
            _arrowAtGrid_49.HideArrow();
            UnityEngine.Object.Destroy(_arrowAtGrid_49.gameObject, 0.6f);
        }
        _arrowAtGrid_49 = null;
    }
    /// <summary>
    /// Closing any tutorial window removes all five arrows.
    /// </summary>
    private void OnTutorialWindowClosed(EventData e)
    {
        TryHideArrowAtIce_39();
        TryHideArrowAtWeb_42();
        TryHideArrowAtBlocker_45();
        TryHideArrowAtFog_48();
        TryHideArrowAtGrid_49();
    }
    /// <summary>
    /// The close button removes only the arrow belonging to the closed tutorial id.
    /// </summary>
    private void OnCloseTutorClicked(EventData e)
    {
        string tutorId = (string)e.Data["id"];
        if (tutorId == "39")
        {
            TryHideArrowAtIce_39();
        }
        else if (tutorId == "42")
        {
            TryHideArrowAtWeb_42();
        }
        else if (tutorId == "45")
        {
            TryHideArrowAtBlocker_45();
        }
        else if (tutorId == "48")
        {
            TryHideArrowAtFog_48();
        }
        else if (tutorId == "49")
        {
            TryHideArrowAtGrid_49();
        }
    }

    /// <summary>
    /// Arrows pointing at the board feature explained by each tutorial; null when not shown.
    /// </summary>
    private ArrowScript _arrowAtIce_39 = null;
    private ArrowScript _arrowAtWeb_42 = null;
    private ArrowScript _arrowAtBlocker_45 = null;
    private ArrowScript _arrowAtFog_48 = null;
    private ArrowScript _arrowAtGrid_49 = null;

    private int _tutor2Counter = -1;
    private int _tutor4Counter = -1;
    private int _tutor5_6Counter = -1;
    private int _tutor7Counter = -1;
    private int _tutor10Counter = -1;
    private int _tutor12Counter = -1;
    private int _tutor13Counter = -1;
    private int _tutor39Counter = -1;
    private int _tutor48Counter = -1;
    private int _tutor52Counter = -1;
    /// <summary>
    /// Arms tutorial countdowns or queues tutorials with a 0.1 second delay for the current level
    /// and area. Counters guarded by a negative check keep a running countdown when this runs
    /// again; tutorials 2, 4, 5/6, 7 and 48 are reset to their full count each time.
    /// </summary>
    private void CheckTutors()
    {   
        if (MapData == null)
        {
            return;
        }
        float dt = 0.1f;

        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_1 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("1"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("1", dt, false);
        }
        if (!Singleton<GameManager>.Instance.Player.RelaxedMode && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("2"))
        {
            _tutor2Counter = Consts.MOVES_TO_SHOW_TUTOR_2;
        }
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_3 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("3"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("3", dt, false);
        }
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_4 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_4 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("4"))
        {
            _tutor4Counter = Consts.MOVES_TO_SHOW_TUTOR_4;
        }
        
        // Tutorials 5 and 6 use one countdown and arm on any level from their threshold on, not
        // only one level.
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber >= Consts.LEVEL_TO_SHOW_TUTOR_5 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("5"))
        {
            _tutor5_6Counter = Consts.MOVES_TO_SHOW_TUTOR_5_AND_6;
        }
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber >= Consts.LEVEL_TO_SHOW_TUTOR_6 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("6"))
        {
            _tutor5_6Counter = Consts.MOVES_TO_SHOW_TUTOR_5_AND_6;
        }
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_7 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("7"))
        {
            _tutor7Counter = Consts.MOVES_TO_SHOW_TUTOR_7;
        }
        if (_tutor10Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_10 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_10 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("10"))
        {
            _tutor10Counter = Consts.MOVES_TO_SHOW_TUTOR_10;
        }
        if (_tutor12Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_12 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_12 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("12"))
        {
            _tutor12Counter = Consts.MOVES_TO_SHOW_TUTOR_12;
        }
        if (_tutor13Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_13 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_13 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("13"))
        {
            _tutor13Counter = Consts.MOVES_TO_SHOW_TUTOR_13;
        }
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_18 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_18 && !Singleton<GameManager>.Instance.Player.IsTutorialShowed("18"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("18", dt, false);
        }
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("21"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("21", dt, false);
        }
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_27 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_27 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("27"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("27", dt, false);
        }
        if (_tutor39Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_39 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_39 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("39"))
        {
            _tutor39Counter = Consts.MOVES_TO_SHOW_TUTOR_39;
        }
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_42 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_42)
        {
            ShowTutor42();
        }
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_45 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_45)
        {
            ShowTutor45();
        }
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_48 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_48)
        {
            _tutor48Counter = Consts.MOVES_TO_SHOW_TUTOR_48;
        }
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_49 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_49)
        {
            ShowTutor49();
        }
        if (_tutor52Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_52 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_52 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("52"))
        {
            _tutor52Counter = Consts.MOVES_TO_SHOW_TUTOR_52;
        }
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_54 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_54 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("54"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("54", dt, false);
        }
        // Tutorial 8 is requested through an event sent 0.2 seconds later instead of being shown
        // here.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_8 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_8 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("8"))
        {
            EventData ed = new EventData("OnNeedTutor8Event");
            LeanTween.delayedCall(0.2f, () => {
                Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor8Event(ed);
            });
        }
    }

    /// <summary>
    /// Moves the area's cells and a one-cell margin to the cave layer; for bounds (3,4) to (8,9) it
    /// covers columns 2 to 9 and rows 10 down to 3.
    /// </summary>
    private void HideAreaFromSuperMap(FieldAreaData fad)
    {
        for (int i = fad.BoundRectTL.x - 1; i <= fad.BoundRectRB.x + 1; i++)
        {
            for (int j = fad.BoundRectRB.y + 1; j >= fad.BoundRectTL.y - 1; j--)
            {
                var cell = GetCell(i, j);
                if (cell != null)
                {
                    cell.transform.SetLayer(Consts.CAVE_MAP_LAYER);
                }
            }
        }
    }

    /// <summary>
    /// Whether the last matching battle swap happened on the player's turn rather than the enemy's.
    /// </summary>
    private bool _playerMadeMoveInBattle = false;

    /// <summary>
    /// FallCellAction.FallCount seen by the last active-area Refresh, used to detect the refresh
    /// right after a fall.
    /// </summary>
    private int _prevFallCount = 0;
    /// <summary>
    /// Set by a matching swap and consumed by the battle branch of Refresh to end the turn.
    /// </summary>
    private bool _changePlayerTriggered = false;
    public bool DoNotUpdate = false;
    /// <summary>
    /// A won battle triggers a statistics update without the level-tile check, which can show the
    /// board-cleared notice or finish the level.
    /// </summary>
    private void OnBattleWonMessageShowed(EventData e)
    {
        UpdateBoardStatistic(false);
    }
}
