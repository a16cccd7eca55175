/// <summary>
/// One flask of a potion mixing minigame level, as the level asset lists it.
/// </summary>
[System.Serializable]
public class PotionMixingFlaskData
{
}
