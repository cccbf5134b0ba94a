/*
 * Shows one row of a big-trade list as four cells: time, price, a volume cell holding a
 * VolumeMask, and a second count cell. SetData fills the three text cells and the price colour.
 * SetMask creates the VolumeMask on its first call and updates that same instance on later calls.
 * ClearAll blanks everything without removing the mask. Focus is a flag kept beside the row
 * background: SetFocus, UnFocus and SetColor change both, while the IsFocus setter changes only
 * the flag.
 */
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;


namespace Module.BigTradeHistory
{
    public class DelaPanel: UserControl
    {
        /// <summary>
        /// LastChildFill lets the last child added, timeLab, take the space left after the
        /// right-docked cells.
        /// </summary>
        DockPanel MainPanel = new DockPanel(){LastChildFill =true};
        public TextLabel timeLab = new TextLabel(){
            TextAlignment = TextAlignment.Left,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            TextPadding = new Thickness(2,0,0,0),
            BorderThickness = new Thickness(0, 1, 1, 0)
        };
        public TextLabel priceLab = new TextLabel(){
            TextAlignment = TextAlignment.Center,
            BorderThickness = new Thickness(0, 1, 1, 0)
        };
        public Label countLab = new Label(){
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            BorderThickness = new Thickness(0, 1, 1, 0)
        };

        public TextLabel bitcountLab = new TextLabel(){
            TextAlignment = TextAlignment.Right, 
            TextPadding = new Thickness(2, 0, 5, 0),
            BorderThickness = new Thickness(0, 1, 1, 0)
        };

        /// <summary>
        /// Starts at -1 and is only stored and returned through Index; nothing in this class reads
        /// it otherwise.
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// The volume cell shows nothing until the first call, because the mask is built here and
        /// set as countLab's content.
        /// </summary>
        public void SetMask(string Count, int Mask)
        {
            if (mask == null)
            {
                mask = new VolumeMask(Count, Mask);
                countLab.Content = mask;
            }
            else
            {
                mask.label.Text = Count;
                mask.ImageMask = Mask;
            }
        }

        public DelaPanel()
        {
            DockPanel.SetDock(timeLab, Dock.Left);
            DockPanel.SetDock(priceLab, Dock.Right);
            DockPanel.SetDock(countLab, Dock.Right);
            DockPanel.SetDock(bitcountLab, Dock.Right);

            // Right-docked children stack inward from the right edge in the order they are added,
            // so the cells read left to right as time, price, count, bitcount.
            MainPanel.Children.Add(bitcountLab);
            MainPanel.Children.Add(countLab);
            MainPanel.Children.Add(priceLab);
            MainPanel.Children.Add(timeLab);

            timeLab.SetBorderBrushKey(Weldalio.Sdk.BrushKeys.GridLine);
            priceLab.SetBorderBrushKey(Weldalio.Sdk.BrushKeys.GridLine);
            countLab.SetBorderBrushKey(Weldalio.Sdk.BrushKeys.GridLine);
            bitcountLab.SetBorderBrushKey(Weldalio.Sdk.BrushKeys.GridLine);

            bitcountLab.SetForegroundKey(Weldalio.Sdk.BrushKeys.DataMacro);

            this.SizeChanged += (sender, e) =>
            {
                // Each cell gets a quarter of the row width; for a 400px row, three cells are
                // 100px wide and bitcountLab is 98px.
                double width = this.ActualWidth / 4;
                timeLab.Width = width;
                priceLab.Width = width;
                countLab.Width = width;
                bitcountLab.Width = width - 2;//减去中间间隔的2px
            };
            this.Content = MainPanel;
        }

        /// <summary>
        /// The count cell is not touched here; its text and arrow come only from SetMask.
        /// </summary>
        public void SetData(string time, string price, string bitcount, string priceBrushKey)//添加价格涨跌颜色
        {
            timeLab.Text = time;
            priceLab.Text = price;
            bitcountLab.Text = bitcount;
            priceLab.SetForegroundKey(priceBrushKey);
        }

        VolumeMask mask = null;
        public void SetFocus()
        {
            this.SetBackgroundKey(Weldalio.Sdk.BrushKeys.HighLight);
            IsFocus = true;
        }
        public void UnFocus()
        {
            this.SetBackgroundKey(Weldalio.Sdk.BrushKeys.Transparent);
            IsFocus = false;
        }

        /// <summary>
        /// Any key other than Transparent marks the row focused, so SetFocus is this same step
        /// using the HighLight key.
        /// </summary>
        public void SetColor(string colorkey)
        {
            if (colorkey == Weldalio.Sdk.BrushKeys.Transparent)
            {
                IsFocus = false;
            }
            else
            {
                IsFocus = true;
            }

            this.SetBackgroundKey(colorkey);
        }

        private bool _IsFocus = false;
        /// <summary>
        /// Setting this directly leaves the background as it is.
        /// </summary>
        public bool IsFocus
        {
            get { return _IsFocus; }
            set
            {
                _IsFocus = value;
            }
        }
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public void ShowBorder()
        {
          
        }

        /// <summary>
        /// Price foreground and the count label's content object are kept; a mask of -1 gives an
        /// empty image key, and if SetMask was never called there is no mask to reset.
        /// </summary>
        public void ClearAll()
        {
            timeLab.Text = "";
            priceLab.Text = "";
            bitcountLab.Text = "";
            if (mask != null)
            {
                mask.label.Text = "";
                mask.ImageMask = -1;
            }
        }
    }
}
