/*
 * Builds a fixed 23-pixel header row of four column captions whose widths are recomputed on each
 * size change. Time and name dock on the left, the data caption sits at the far right, and the
 * type caption, added last, takes the space between them.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class WatchAssistHeader : UserControl
    {
        DockPanel MainPanel;
        public TextLabel TimeLab;
        public TextLabel NameLab;
        public TextLabel UnusualNameLab;
        public TextLabel VolumeLab;

        public WatchAssistHeader()
        {
            MainPanel = new DockPanel()
            {
                LastChildFill = true,
            };

            TimeLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                wrapping = TextWrapping.NoWrap,
                TextPadding = new Thickness(3, 0, 0, 0),
                Text = "时间",
            };

            NameLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                TextAlignment = TextAlignment.Left,
                wrapping = TextWrapping.NoWrap,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text = "名称",
            };

            UnusualNameLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextAlignment = TextAlignment.Right,
                wrapping = TextWrapping.NoWrap,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text = "异动类型",
            };

            VolumeLab = new TextLabel()
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextAlignment = TextAlignment.Right,
                wrapping = TextWrapping.NoWrap,
                TextPadding = new Thickness(0, 0, 0, 0),
                Text = "异动数据",
            };

            MainPanel.SetBackgroundKey(BrushKeys.F1);
            DockPanel.SetDock(TimeLab, Dock.Left);
            DockPanel.SetDock(NameLab, Dock.Left);
            DockPanel.SetDock(UnusualNameLab, Dock.Right);
            DockPanel.SetDock(VolumeLab, Dock.Right);
            // Among right-docked children the first added sits outermost, so adding VolumeLab
            // before UnusualNameLab puts the data caption at the far right. Being last,
            // UnusualNameLab also gets whatever area is left.
            MainPanel.Children.Add(TimeLab);
            MainPanel.Children.Add(NameLab);
            MainPanel.Children.Add(VolumeLab);
            MainPanel.Children.Add(UnusualNameLab);
            TimeLab.FontSize = Theme.Fonts[FontKeys.Smaller];
            NameLab.FontSize = Theme.Fonts[FontKeys.Smaller];
            UnusualNameLab.FontSize = Theme.Fonts[FontKeys.Smaller];
            VolumeLab.FontSize = Theme.Fonts[FontKeys.Smaller];

            SizeChanged += (sender, e) =>
            {
                // Example: at width 400, time and name get 100 each, volume gets 95 and the type
                // caption the remaining 105. At width 32 the quarter is 8, below 10, so volume
                // keeps 8 and the type caption gets 8.
                double singleWidth = ActualWidth / 4;
                TimeLab.Width = singleWidth;
                NameLab.Width = singleWidth;
                // The 5-pixel trim applies only from a quarter of 10 upward, so the volume width
                // never drops below 5 or goes negative.
                if (singleWidth < 10)
                {
                    VolumeLab.Width = singleWidth;
                }
                else
                {
                    VolumeLab.Width = singleWidth - 5;
                }
                // The type caption absorbs the 5 pixels trimmed from the volume caption, so the
                // four widths always add up to ActualWidth.
                UnusualNameLab.Width = ActualWidth - (TimeLab.Width + NameLab.Width + VolumeLab.Width);
            };
            Content = MainPanel;
            this.Height = 23;
        }
    }
}
