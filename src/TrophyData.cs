/// <summary>
/// A trophy's fixed data: the value that completes it.
/// </summary>
public class TrophyData
{
    public ETrophyType Type;
    public int Param;

    public TrophyData(ETrophyType type, int param)
    {
        Type = type;
        Param = param;
    }
}
