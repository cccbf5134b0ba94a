using System;

namespace Weldalio.Plugins
{
    public partial class DynamicProgressBar
    {
        /// <summary>
        /// Sizes the blue fill to the percentage of the 60-pixel track (50 gives 30 pixels); a
        /// percentage above zero shows at least the 2-pixel minimum segment, zero shows none.
        /// </summary>
        private void UpdateProgressBarVisual()
        {
            double width = MaxBlueFillWidth * _currentPercentage / 100;
            _blueBorder.Width = _currentPercentage > 0 ? Math.Max(MinBlueSegmentWidth, width) : 0;
        }
    }
}
