using System;

namespace Weldalio.UI.Tools
{
    /// <summary>Pixel helpers for drawing code.</summary>
    public static class MathHelper
    {
        /// <summary>
        /// The nearest half pixel, so that a one-pixel stroke covers one device pixel (3.2 gives
        /// 3.5, 3.7 gives 3.5), as the chart graphics align theirs.
        /// </summary>
        public static double PixelAlign(double value)
        {
            var rounded = Math.Round(value);
            return rounded > value ? rounded - 0.5 : rounded + 0.5;
        }
    }
}
