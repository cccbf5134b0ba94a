namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// A corner outline that PresentationBoard draws: a two-step L at the corner (Triangle) or a
    /// bevel across it (Quadrangle).
    /// </summary>
    public enum PositionShape
    {
        TriangleLeftTop,
        QuadrangleRightTop,
        TriangleRightButtom,
        QuadrangleLeftButtom,
    }
}
