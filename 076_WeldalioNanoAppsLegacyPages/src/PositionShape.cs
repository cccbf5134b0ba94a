namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// A corner outline that PresentationBoard draws: a two-step L at the corner (Triangle) or a
    /// bevel across it (Quadrangle). No file gives the numbers (in the order the board
    /// lists them, from 0).
    /// </summary>
    public enum PositionShape
    {
        TriangleLeftTop,
        QuadrangleRightTop,
        TriangleRightButtom,
        QuadrangleLeftButtom,
    }
}
