/// <summary>
/// Marks a chip can carry.
/// </summary>
[System.Flags]
public enum CellAttribute
{
    CA_SpecialChecked = 1
}
