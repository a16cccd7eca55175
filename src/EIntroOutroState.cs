/// <summary>
/// Where the player stands with the cinematics: the intro plays once, the outro once all is
/// restored.
/// </summary>
public enum EIntroOutroState
{
    None,
    NotNeeded,
    IntroShowed,
    OutroNeeded,
    OutroShowed
}
