/*
 * Hosts the gradient palette view and, on a theme colour change, asks a
 * GradientColorPaletteViewModel DataContext to rebuild its items; any other DataContext is
 * ignored.
 */
using System.Windows.Controls;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public partial class GradientColorPaletteControl : UserControl, INewThemeColorChangedInterface
    {
        public GradientColorPaletteControl()
        {
            this.InitializeComponent();
        }

        public void HandleThemeColorChanged()
        {
            if (this.DataContext is GradientColorPaletteViewModel viewModel)
            {
                viewModel.Refresh();
            }
        }
    }
}
