/*
 * Builds the column header row for the watch list: time, name, move type and move data labels in a
 * docked panel. On each resize the width is split into quarters.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    public class WatchHeader : UserControl
    {
        readonly DockPanel MainPanel;
        readonly TextLabel TimeLab, NameLab, UnusualNameLab, VolumeLab;
        public WatchHeader()
        {
            MainPanel = new DockPanel() { LastChildFill = true };

            //扫描时间
            TimeLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                wrapping = TextWrapping.Wrap,
                TextPadding = new Thickness(3, 0, 0, 0),
                Text = "时间",
            };
            //股票名称
            NameLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                TextAlignment = TextAlignment.Left,
                wrapping = TextWrapping.Wrap,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text = "名称"
            };
            //异动类型
            UnusualNameLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                TextAlignment = TextAlignment.Center,
                wrapping = TextWrapping.Wrap,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text = "异动类型",
            };
            //异动内容
            VolumeLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextAlignment = TextAlignment.Center,
                wrapping = TextWrapping.Wrap,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text = "异动数据",
            };
            MainPanel.SetBackgroundKey(BrushKeys.F2);
            // The Dock.Left on UnusualNameLab has no effect, because it is added last and
            // LastChildFill makes it take the leftover space.
            DockPanel.SetDock(TimeLab, Dock.Left);
            DockPanel.SetDock(NameLab, Dock.Left);
            DockPanel.SetDock(UnusualNameLab, Dock.Left);
            DockPanel.SetDock(VolumeLab, Dock.Right);
            // VolumeLab is added before UnusualNameLab so that the right-docked volume column
            // stays at the edge and the type column fills the middle.
            MainPanel.Children.Add(TimeLab);
            MainPanel.Children.Add(NameLab);
            MainPanel.Children.Add(VolumeLab);
            MainPanel.Children.Add(UnusualNameLab);

            TimeLab.FontSize = UI.Theme.Fonts.Smaller;
            NameLab.FontSize = UI.Theme.Fonts.Smaller;
            UnusualNameLab.FontSize = UI.Theme.Fonts.Smaller;
            VolumeLab.FontSize = UI.Theme.Fonts.Smaller;

            SizeChanged += (sender, e) =>
            {
                // A zero width skips the resize, so the labels keep their last widths.
                if (e.NewSize.Width > 0)
                {
                    // For a width of 200, each quarter is 50 and VolumeLab gets 45. UnusualNameLab
                    // gets ActualWidth minus 145, which absorbs the 5-unit gap.
                    var width = e.NewSize.Width / 4;
                    TimeLab.Width = width;
                    NameLab.Width = width;
                    // Below 10 the 5-unit gap is not taken off. For example, a width of 20 gives
                    // quarters of 5 and VolumeLab stays 5, which keeps it non-negative.
                    VolumeLab.Width = width < 10 ? width : (width - 5);
                    UnusualNameLab.Width = ActualWidth - (TimeLab.Width + NameLab.Width + VolumeLab.Width);
                }
                e.Handled = true;
            };
            base.Content = MainPanel;
            // The fixed height of 23 sets the header's row height, independent of font size.
            base.Height = 23;
        }

        /// <summary>
        /// Same quarter split as the SizeChanged lambda above, driven by the event's new width.
        /// </summary>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                var width = e.NewSize.Width / 4;
                TimeLab.Width = width;
                NameLab.Width = width;
                VolumeLab.Width = width < 10 ? width : (width - 5);
                UnusualNameLab.Width = ActualWidth - (TimeLab.Width + NameLab.Width + VolumeLab.Width);
            }
            e.Handled = true;
        }
    }
}
