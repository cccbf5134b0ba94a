/*
 * Exposes a read-only plot Rect and a settable Vector offset.
 */
namespace GalvoLin.Abstractions
{
    public interface ILocatable
    {
        System.Windows.Rect PlotArea { get; }

        System.Windows.Vector Offset { get; set; }
    }
}
