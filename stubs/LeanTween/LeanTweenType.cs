// Replacement for the LeanTween plug-in (own code, written from the game's calls): the eases.
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInOutQuad,
    easeInOutSine,
    easeOutBack
}
