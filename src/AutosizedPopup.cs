/// <summary>
/// The options window's info popup: the same popup as MinigameInfoShower under another name.
/// </summary>
public class AutosizedPopup : MinigameInfoShower
{
}
