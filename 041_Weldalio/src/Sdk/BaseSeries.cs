using Weldalio.UI;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The visual a grid cell (BaseGridCell) draws into: the cell hands it the column's font key,
    /// which its plot reads.
    /// </summary>
    public abstract class BaseSeries : DrawingVisual
    {
        /// <summary>Key of the font the series draws its text in.</summary>
        public string FontKey { get; set; } = FontKeys.Normal;
    }
}
