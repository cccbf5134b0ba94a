/*
 * One legend entry: a background brush and its label text, each raising a change notification on
 * every set, even when the value is unchanged. They start as a transparent brush and empty text.
 */
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public class GradientColorPaletteItemViewModel : ViewModeBase
    {
        public Brush BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public string Context
        {
            get => context;
            set
            {
                context = value;
                OnPropertyChanged(nameof(Context));
            }
        }

        private Brush backgroundColor = Brushes.Transparent;
        private string context = string.Empty;
    }
}
