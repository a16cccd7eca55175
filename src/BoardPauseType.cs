/// <summary>
/// What the board holds back: the player's input, the strategies' update or the actions.
/// </summary>
public enum BoardPauseType
{
    BPT_None,
    BPT_Input,
    BPT_Strategys,
    BPT_Actions
}
