/// <summary>
/// What a cell holds. The plain chip colours lie between CT_TopLeft and CT_HyperCube; bombs and
/// amphoras lie outside that range. AvailableForPlacement is a place waiting for a chip.
/// </summary>
public enum ChipType
{
    None,
    Reserved,
    AvailableForPlacement,
    CT_TopLeft,
    CT_Red,
    CT_Green,
    CT_Blue,
    CT_Yellow,
    CT_Purple,
    CT_HyperCube,
    CT_Bomb,
    CT_Amphora
}
