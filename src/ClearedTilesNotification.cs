/// <summary>
/// The notice shown when an area's level tiles, or all of the area, are cleared.
/// </summary>
public class ClearedTilesNotification
{
    public enum NotifyType
    {
        LevelTilesCleared,
        BoardCleared
    }
}
