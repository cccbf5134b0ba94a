/*
 * Draws the fixed caption bar above watch-assist rows. It uses the same four-label DockPanel and
 * quarter-width split as WatchPanel, so at equal widths the header columns line up with the row
 * columns. The captions are literal Chinese strings, not resource lookups, so they do not change
 * with the language. The bar has an F2 background and a height of 23.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class m_header:UserControl
    {
        DockPanel MainPanel;
        public TextLabel TimeLab;
        public TextLabel NameLab;
        public TextLabel UnusualNameLab;
        public TextLabel VolumeLab;
        public m_header()
        {
            MainPanel = new DockPanel() { LastChildFill = true };
            TimeLab = new TextLabel()
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                TextPadding = new Thickness(3,0,0,0),
                Text="时间",
                wrapping = System.Windows.TextWrapping.NoWrap
            };

            NameLab = new TextLabel()
            {
                HorizontalContentAlignment= System.Windows.HorizontalAlignment.Left,
                TextAlignment= System.Windows.TextAlignment.Left,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text="名称",
                wrapping = System.Windows.TextWrapping.NoWrap
            };

            // The caption is centred here, while the matching row label is left-aligned.
            UnusualNameLab = new TextLabel()
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                TextAlignment = System.Windows.TextAlignment.Center,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text="异动类型",
                wrapping = System.Windows.TextWrapping.NoWrap
            };

            // Padding is zero here, while the row's volume label pads 2 on the left and 5 on the
            // right.
            VolumeLab = new TextLabel()
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                TextAlignment = System.Windows.TextAlignment.Center,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text="异动数据",
                wrapping = System.Windows.TextWrapping.NoWrap
            };
            MainPanel.SetBackgroundKey(BrushKeys.F2);
            DockPanel.SetDock(TimeLab, Dock.Left);
            DockPanel.SetDock(NameLab, Dock.Left);
            DockPanel.SetDock(UnusualNameLab, Dock.Left);
            DockPanel.SetDock(VolumeLab, Dock.Right);

            MainPanel.Children.Add(TimeLab);
            MainPanel.Children.Add(NameLab);
            // Adding VolumeLab before UnusualNameLab leaves the type caption as the filling last
            // child, matching the row layout.
            MainPanel.Children.Add(VolumeLab);
            MainPanel.Children.Add(UnusualNameLab);
            TimeLab.FontSize = Fonts.Smaller;
            NameLab.FontSize = Fonts.Smaller;
            UnusualNameLab.FontSize = Fonts.Smaller;
            VolumeLab.FontSize = Fonts.Smaller;
            // Example: a width of 120 gives 30 each for time and name, 25 for the volume column,
            // and 35 for the type column.
            SizeChanged += (sender, e) =>
            {
                double width=(this.ActualWidth /4.0);
                TimeLab.Width = width;
                NameLab.Width = width; 
                if(width<10)
                    VolumeLab.Width=width;
                else
                    VolumeLab.Width= width-5;
                UnusualNameLab.Width =this.ActualWidth-(TimeLab.Width+NameLab.Width+VolumeLab.Width);
            };
            this.Content = MainPanel;
            this.Height = 23;
        }
    }
}
