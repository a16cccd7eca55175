using System;
using X_UniTMX;

/// <summary>
/// One area of the board: its bounds and centre in cells, its kind (the "BoardType" property of
/// its map layer, Normal when there is none) and its statistic.
/// </summary>
public class FieldAreaData
{
    public BoardPos BoundRectTL = new BoardPos(int.MaxValue, int.MaxValue);
    public BoardPos BoundRectRB = new BoardPos(int.MinValue, int.MinValue);
    public BoardPos Center;
    public BoardType BoardType;
    public BadgeStatistic BadgeStatistic;
    public BattleData BattleData = new BattleData();
    public CaveData CaveData = new CaveData();
    public bool PlayedBoardClearedSound;
    public bool PlayedLevelTilesClearedSound;

    public FieldAreaData(Layer layer, int areaIndex, int levelNumber)
    {
        string boardType;
        if (layer.Properties.TryGetValue("BoardType", out boardType))
        {
            BoardType = (BoardType)Enum.Parse(typeof(BoardType), boardType);
        }
        BadgeStatistic = new BadgeStatistic(areaIndex);
        BattleData.IsBattle = BoardType == BoardType.Battle;
        CaveData.IsCave = BoardType == BoardType.Cave;
    }

    public void CalcCenter()
    {
        Center = new BoardPos((BoundRectTL.x + BoundRectRB.x) / 2, (BoundRectTL.y + BoundRectRB.y) / 2);
    }
}
