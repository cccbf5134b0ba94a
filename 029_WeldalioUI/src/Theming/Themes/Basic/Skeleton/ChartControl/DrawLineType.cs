namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// Types of drawn line
    /// </summary>
    public class DrawLineType
    {
        public const int SolidLine = 0;
        public const int DottedLine1 = 1;
        public const int DottedLine2 = 2;
    }
}
