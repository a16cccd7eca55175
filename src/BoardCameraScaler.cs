/// <summary>
/// The board camera's fitting: a cave's rect takes rows more above and below than an area's.
/// </summary>
public static class BoardCameraScaler
{
    public static class CAVE_RECT_MODIFIER
    {
        public const int CaveRectDyMin = -1;
        public const int CaveRectDyMax = 1;
    }
}
