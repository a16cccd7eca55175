/// <summary>
/// A cave area's state.
/// </summary>
public class CaveData
{
    public bool IsCave;
}
