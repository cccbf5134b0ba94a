/*
 * Draws one row of the watch list as a DockPanel of four text labels, filled by SetData and
 * cleared by ClearAll. The row's background alternates by Index parity through SetBackGroundBrush,
 * switches to a hover brush on mouse enter, and returns to the remembered brush key on leave.
 * SetFocus and UnFocus paint the inner DockPanel instead, which sits over the row background, so a
 * focused row's highlight covers the hover colour. FullCode is only stored here.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Theme = Weldalio.UI.Theme;
using Weldalio.UI.Controls;

namespace Module.WatchAssist
{
    public class WatchPanel : UserControl
    {
        private bool _IsFocus;

        /// <summary>
        /// Only records the flag; colours change through SetFocus and UnFocus, not by setting this.
        /// </summary>
        public bool IsFocus 
        { 
            get { return _IsFocus; } 
            set { _IsFocus = value; } 
        }

        /// <summary>
        /// Starts at -1; in C# -1 % 2 is -1, so an unset index gets the odd-row brush.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        DockPanel MainPanel = new DockPanel()
        {
            LastChildFill = true
        };

        public TextLabel TimeLab = new TextLabel()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left,
            Padding = new Thickness(3, 0, 0, 0),
            TextPadding = new Thickness(0)
        };

        public TextLabel NameLab = new TextLabel()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left,
            TextAlignment=TextAlignment.Left,
            Padding = new Thickness(0, 0, 0, 0),
            TextPadding = new Thickness(0)
        };

        public TextLabel UnusualNameLab = new TextLabel()
        {
            HorizontalContentAlignment = HorizontalAlignment.Right,
            TextAlignment = TextAlignment.Right,
            Padding = new Thickness(0, 0, 0, 0),
            TextPadding = new Thickness(0)
        };

        public TextLabel VolumeLab = new TextLabel()
        {
            HorizontalContentAlignment = HorizontalAlignment.Right,
            TextAlignment = TextAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            TextPadding = new Thickness(0)
        };

        private int _index = -1;
        public string FullCode = string.Empty;

        /// <summary>
        /// Remembered so MouseLeave can restore the row colour; it stays transparent until
        /// SetBackGroundBrush runs.
        /// </summary>
        private string BacBrushKey = "Brush.Transparent";

        public WatchPanel()
        {
            DockPanel.SetDock(TimeLab,Dock.Left);
            DockPanel.SetDock(NameLab,Dock.Left);
            DockPanel.SetDock(UnusualNameLab,Dock.Right);
            DockPanel.SetDock(VolumeLab,Dock.Right);
            // With LastChildFill, the last child added, UnusualNameLab, fills the space left by
            // the other three despite its Dock.Right. VolumeLab, added earlier, takes the far
            // right.
            MainPanel.Children.Add(TimeLab);
            MainPanel.Children.Add(NameLab);
            MainPanel.Children.Add(VolumeLab);
            MainPanel.Children.Add(UnusualNameLab);
            TimeLab.FontSize = Theme.GetFontSize("FontSize.Smallest");
            NameLab.FontSize = Theme.GetFontSize("FontSize.Smallest");
            UnusualNameLab.FontSize = Theme.GetFontSize("FontSize.Smallest");
            VolumeLab.FontSize=Theme.GetFontSize("FontSize.Smallest");

            this.SizeChanged += (sender, e) =>
            {
                // Time, name and volume each get a quarter of the width, the volume 5 less: at 200
                // wide that is 50, 50 and 45, and the rest goes to UnusualNameLab. Below 40 wide
                // the full quarter is used, so the volume width never goes negative.
                double ss = ActualWidth/4;

                TimeLab.Width = ss;
                NameLab.Width = ss;

                if(ss<10)
                    VolumeLab.Width = ss;
                else
                    VolumeLab.Width = ss-5;
            };

            this.MouseEnter += new MouseEventHandler(WatchPanel_MouseEnter);
            this.MouseLeave += new MouseEventHandler(WatchPanel_MouseLeave);
            this.Content = MainPanel;
        }

        private void WatchPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.SetBackgroundKey("DataGridRow.MouseOver.Background");
        }

        private void WatchPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.SetBackgroundKey(BacBrushKey);
        }

        public void SetData(string time, string name, string unusual_name, string volume, string fullcode,string brush)
        {
            TimeLab.Text = time;
            NameLab.Text = name;
            // unusual_name is a resource key, not display text, and the label's text follows that
            // resource. brush is likewise a foreground resource key.
            UnusualNameLab.text.SetResourceReference(TextBlock.TextProperty, unusual_name);
            VolumeLab.Text = volume;
            FullCode = fullcode;
            TimeLab.SetForegroundKey(brush);
            NameLab.SetForegroundKey(brush);
            UnusualNameLab.SetForegroundKey(brush);
            VolumeLab.SetForegroundKey(brush);
        }

        public void SetFocus()
        {
            MainPanel.SetBackgroundKey("Brush.HighLight");
            IsFocus = true;
        }

        public void UnFocus()
        {
            MainPanel.SetBackgroundKey("Brush.Transparent");
            IsFocus = false;
        }

        public void SetBackGroundBrush()
        {
            if (Index % 2 == 0)
            {
                BacBrushKey = "MiniApp.DataGrid.Row";
                this.SetBackgroundKey(BacBrushKey);
            }
            else
            {
                BacBrushKey = "datagrid.changeRowColor";
                this.SetBackgroundKey(BacBrushKey);
            }
        }

        public void ClearAll()
        {
            TimeLab.Text = "";
            NameLab.Text = "";
            // Text is emptied, but FullCode, foreground brushes and focus are kept.
            UnusualNameLab.text.SetResourceReference(TextBlock.TextProperty, "Common.Empty");
            VolumeLab.Text = "";
        }
    }
}
