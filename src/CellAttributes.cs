/// <summary>
/// The marks a cell's chip carries.
/// </summary>
public class CellAttributes
{
    public CellAttribute Attributes;

    public void RemAttr(CellAttribute attribute)
    {
        Attributes &= ~attribute;
    }
}
