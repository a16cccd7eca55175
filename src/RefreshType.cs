/// <summary>
/// Why the board refreshes: RT_Humman after the player's own swap.
/// </summary>
public enum RefreshType
{
    RT_None,
    RT_Normal,
    RT_Humman
}
