/// <summary>
/// A battle area's state: whose turn it is, and whether the battle is over or may be left.
/// </summary>
public class BattleData
{
    public bool IsBattle;
    public bool Finished;
    public bool ExitAllowed;
    public BattlePlayer ActiveBattlePlayer;

    public bool IsPlayerMovesAgain()
    {
        return ActiveBattlePlayer == BattlePlayer.Player;
    }

    public void AllowExit()
    {
        ExitAllowed = true;
    }
}
