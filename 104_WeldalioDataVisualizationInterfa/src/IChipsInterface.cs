using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart function that holds the chip-distribution view which the candle chart group shows
    /// in its right column (063's ChipsContainer).
    /// </summary>
    public interface IChipsInterface
    {
        UserControl GetChipControl(Security sec);
    }
}
