/*
 * Renders one watch-assist row as a DockPanel of four labels: time, name, unusual type and volume.
 * SetData fills the text and colours, with colours and the unusual-type text given as resource
 * keys. SetFocus and UnFocus toggle a highlight background and the IsFocus flag, and ClearAll
 * blanks the text. A SizeChanged handler splits the row's width between the columns, with the
 * unusual-type column taking what is left.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class WatchPanel : UserControl
    {
        DockPanel MainPanel;
        public TextLabel TimeLab;
        public TextLabel NameLab;
        public TextLabel UnusualNameLab;
        public TextLabel VolumeLab;
        /// <summary>
        /// Index starts at -1 and FullCode starts empty until a caller sets them.
        /// </summary>
        private int _index;
        private bool _IsFocus;

        public bool IsFocus
        {
            get { return _IsFocus; }
            set { _IsFocus = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        public string FullCode;
        public WatchPanel()
        {
            // LastChildFill gives the last child added the space left after the docked siblings.
            MainPanel = new DockPanel() { LastChildFill = true };
            TimeLab = new TextLabel() { 
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                TextPadding = new Thickness(3,0,0,0),
                wrapping = System.Windows.TextWrapping.NoWrap
            };

            NameLab = new TextLabel()
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                TextAlignment = System.Windows.TextAlignment.Left,
                TextPadding = new Thickness(0, 0, 0, 0),
                wrapping = System.Windows.TextWrapping.NoWrap
            };

            UnusualNameLab = new TextLabel()
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                TextAlignment = System.Windows.TextAlignment.Left,
                TextPadding = new Thickness(0, 0, 0, 0),
                wrapping = System.Windows.TextWrapping.NoWrap
            };

            VolumeLab = new TextLabel()
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                TextAlignment = System.Windows.TextAlignment.Center,
                TextPadding = new Thickness(2, 0, 5, 0),
                wrapping = System.Windows.TextWrapping.NoWrap
            };
            _index = -1;
            FullCode = "";
            DockPanel.SetDock(TimeLab, Dock.Left);
            DockPanel.SetDock(NameLab, Dock.Left);
            DockPanel.SetDock(UnusualNameLab, Dock.Left);
            DockPanel.SetDock(VolumeLab, Dock.Right);

            MainPanel.Children.Add(TimeLab);
            MainPanel.Children.Add(NameLab);
            // VolumeLab is added before UnusualNameLab, so it claims its right-docked slot before
            // the last child fills the middle.
            MainPanel.Children.Add(VolumeLab);
            MainPanel.Children.Add(UnusualNameLab);
            TimeLab.FontSize = Fonts.Smaller;
            NameLab.FontSize = Fonts.Smaller;
            UnusualNameLab.FontSize = Fonts.Smaller;
            VolumeLab.FontSize = Fonts.Smaller;
            // Example: a width of 200 gives a quarter of 50, so time is 50, name 50 and volume 45,
            // leaving unusual 55. Below 10 the 5-pixel cut is skipped; otherwise a quarter of 4
            // would give a negative Width, which WPF rejects.
            SizeChanged += (sender, e) =>
            {
                double width = this.ActualWidth / 4.0;
                TimeLab.Width = width;
                NameLab.Width = width;
                if (width < 10)
                    VolumeLab.Width = width;
                else
                    VolumeLab.Width = width-5;
                UnusualNameLab.Width = this.ActualWidth - (TimeLab.Width + NameLab.Width + VolumeLab.Width);
            };
            this.Content = MainPanel;
        }
        /// <summary>
        /// The name is translated before display. The unusual_name is a resource key bound by
        /// reference, so its text follows resource changes. brush and default_brush are also
        /// resource keys.
        /// </summary>
        public void SetData(string time, string name, string unusual_name, string volume_vol, string fullcode, string brush, string default_brush)
        {
            TimeLab.Text = time;
            NameLab.Text = Languages.GetCurrentLanguageText(name, false);
            UnusualNameLab.text.SetResourceReference(TextBlock.TextProperty, unusual_name);
            VolumeLab.Text = volume_vol;
            FullCode = fullcode;
            TimeLab.SetForegroundKey(brush);
            // Only when default_brush is "Brush.SecurityName" does the name take the row brush;
            // any other key is applied to the name as given.
            if (default_brush == "Brush.SecurityName") {
                NameLab.SetForegroundKey(brush);
            }
            else {
                NameLab.SetForegroundKey(default_brush);
            }
            UnusualNameLab.SetForegroundKey(brush);
            VolumeLab.SetForegroundKey(brush);
        }

        /// <summary>
        /// Only the background and flag change; keyboard focus is untouched.
        /// </summary>
        public void SetFocus()
        {
            MainPanel.SetBackgroundKey(BrushKeys.T2);
            this.IsFocus = true;
        }

        public void UnFocus()
        {
            MainPanel.SetBackgroundKey(BrushKeys.Transparent);
            this.IsFocus = false;
        }

        /// <summary>
        /// The unusual label is rebound to the "Common.Empty" resource rather than given literal
        /// text, keeping it a resource reference as SetData does. Index, IsFocus and colours are
        /// left as they were.
        /// </summary>
        public void ClearAll()
        {
            this.FullCode = "";
            TimeLab.Text = "";
            NameLab.Text = "";
            UnusualNameLab.text.SetResourceReference(TextBlock.TextProperty, "Common.Empty");
            VolumeLab.Text = "";
        }
    }
}
