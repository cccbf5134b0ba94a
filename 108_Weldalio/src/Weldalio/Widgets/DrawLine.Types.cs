namespace Weldalio.Widgets
{
    public static partial class DrawLine
    {
        /// <summary>
        /// The automatic analyses the chart grid asks of the draw-line widget through
        /// IDrawlingConfigurable.add_drawline, in the values that setter reads: 1 the
        /// support/resistance lines, 2 the golden-section cut, -1 the tip that they work on the
        /// candle chart only.
        /// </summary>
        public static class DrawLineType
        {
            public const int line = 1;
            public const int cut = 2;
            public const int none = -1;
        }
    }
}
