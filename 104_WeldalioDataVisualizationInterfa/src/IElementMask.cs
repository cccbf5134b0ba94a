using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The canvas over a chart where chart functions put their controls, with a top strip for
    /// title-bar controls.
    /// </summary>
    public interface IElementMask
    {
        Canvas AsCanvas();

        void HideTopTitleBar(bool isShow = false);

        void AddTopControl(UIElement control, Dock dock, bool IsTitle = false);

        void RemoveTopControl(UIElement control);
    }
}
