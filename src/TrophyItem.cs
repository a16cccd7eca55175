/// <summary>
/// The player's progress on one trophy.
/// </summary>
public class TrophyItem
{
    public int Value;
    public bool Completed;
}
