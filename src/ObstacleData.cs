/// <summary>
/// An obstacle on the board: whether it is drawn mirrored.
/// </summary>
public class ObstacleData
{
    public bool Flipped;
}
