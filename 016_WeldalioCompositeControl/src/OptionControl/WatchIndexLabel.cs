using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// The title of one row of the option watch board's filters ("模式", "异动分类", ...): its
    /// DisplayName in the theme's secondary text colour, centred on the row.
    /// </summary>
    public class WatchIndexLabel : TextBlock
    {
        public WatchIndexLabel()
        {
            VerticalAlignment = VerticalAlignment.Center;
            Margin = new Thickness(0, 0, 5, 0);
            this.SetForegroundKey(BrushKeys.C2);
        }

        public string DisplayName
        {
            get => Text;
            set => Text = value;
        }
    }
}
