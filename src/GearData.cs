/// <summary>
/// One gear of a gears minigame level, as the level asset lists it.
/// </summary>
[System.Serializable]
public class GearData
{
}
