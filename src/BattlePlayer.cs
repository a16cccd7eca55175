/// <summary>
/// Whose turn it is in a battle area.
/// </summary>
public enum BattlePlayer
{
    Player,
    Enemy
}
