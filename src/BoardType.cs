/// <summary>
/// The kind of a board area.
/// </summary>
public enum BoardType
{
    Normal,
    Challenge,
    Battle,
    Cave
}
