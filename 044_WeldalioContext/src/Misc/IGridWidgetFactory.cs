/*
 * Creates the grid control, returned as a plain FrameworkElement.
 */
using System.Windows;

namespace Weldalio.Context.Misc
{
    public interface IGridWidgetFactory : IWeldalioInterface
    {
        FrameworkElement CreateHsAgGrid();
    }
}
