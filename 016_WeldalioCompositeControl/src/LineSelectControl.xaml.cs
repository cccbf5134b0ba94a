/*
 * Lets the user pick a line style from a popup list and previews it as a dash pattern on a line
 * inside a themed border. Clicking the border toggles the popup and reshapes its outline. Picking
 * an item whose Tag parses as an integer goes through the LineType setter, which raises
 * LineTypeChangedEvent, updates the dash pattern and syncs the list. Border colors come from theme
 * brush keys held in fields: hover swaps to the mouse-enter keys, leaving restores the main keys,
 * and disabling switches the background key to F3.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// LineSelectControl.xaml 的交互逻辑
    /// </summary>
    public partial class LineSelectControl : UserControl
    {
        public LineSelectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An unchanged value does nothing. A new value raises the event first, then SetLineType
        /// stores it, then the list selection follows. Setting SelectedIndex raises
        /// ListBox_SelectionChanged, which calls this setter again, and the equality check ends
        /// that loop when the item's Tag parses to the stored value. A value outside 0 to 2 still
        /// raises the event and sets SelectedIndex, but SetLineType ignores it, so lineType keeps
        /// its old value.
        /// </summary>
        public int LineType
        {
            get { return lineType; }
            set
            {
                if (lineType != value)
                {
                    if (LineTypeChangedEvent != null)
                        LineTypeChangedEvent.Invoke(this, value);
                    SetLineType(value);
                    this.LineTypeLB.SelectedIndex = value;
                }
            }
        }



        public event Action<LineSelectControl, int> LineTypeChangedEvent;

        /// <summary>
        /// Backing value for LineType; only SetLineType writes it, and only with 0, 1 or 2.
        /// </summary>
        private int lineType;

        private int _buttonBorderThickness = 1;

        public int ButtonBorderThickness
        {
            get
            {
                return _buttonBorderThickness;
            }
            set
            {
                // Zero thickness also squares the corners; a later nonzero value does not restore
                // the radius.
                _buttonBorderThickness = value;
                this.border.BorderThickness = new Thickness(value);
                if (_buttonBorderThickness == 0)
                {
                    this.border.CornerRadius = new CornerRadius(0);
                }
            }
        }

        /// <summary>
        /// Default keys reach the border only through these setters, the hover handlers, RefreshUI
        /// or a change of IsEnabled.
        /// </summary>
        private string _mainBorderBackgroudKey = BrushKeys.F1;

        public string MainBorderBackgroudKey
        {
            get
            {
                return _mainBorderBackgroudKey;
            }
            set
            {
                // Applies the brush at once and also records the key on the border through
                // BorderExtension. The border-brush key setter below only records its key.
                _mainBorderBackgroudKey = value;
                this.border.Background = Theme.Brushes[value];
                BorderExtension.SetBackgroundKey(this.border, value);
            }
        }

        private string _mainBorderBrushKey = BrushKeys.L2;

        public string MainBorderBrushKey
        {
            get
            {
                return _mainBorderBrushKey;
            }
            set
            {
                _mainBorderBrushKey = value;
                BorderExtension.SetBorderBrushKey(this.border, value);
            }
        }

        /// <summary>
        /// Both mouse-enter keys are only stored; boder_MouseEnter reads them on each hover.
        /// </summary>
        private string _mainBorderMouseEnterBackgroundBrushKey = BrushKeys.F4;

        public string MainBorderMouseEnterBackgroundBrushKey
        {
            get
            {
                return _mainBorderMouseEnterBackgroundBrushKey;
            }
            set
            {
                _mainBorderMouseEnterBackgroundBrushKey = value;
            }
        }

        private string _mainBorderMouseEnterBorderBrushKey = BrushKeys.L4;

        public string MainBorderMouseEnterBorderBrushKey
        {
            get
            {
                return _mainBorderMouseEnterBorderBrushKey;
            }
            set
            {
                _mainBorderMouseEnterBorderBrushKey = value;
            }
        }

        /// <summary>
        /// The width and height getters return the last value set (28 and 24 at start), not the
        /// border's actual size.
        /// </summary>
        private int _mainBorderWidth = 28;

        public int MainBorderWidth
        {
            get
            {
                return _mainBorderWidth;
            }
            set
            {
                _mainBorderWidth = value;
                this.border.Width = value;
            }
        }

        private int _mainBorderHeight = 24;

        public int MainBorderHeight
        {
            get
            {
                return _mainBorderHeight;
            }
            set
            {
                _mainBorderHeight = value;
                this.border.Height = value;
            }
        }

        /// <summary>
        /// Runs whenever IsEnabled flips and forwards the new state to the write-only _enable.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _enable = this.IsEnabled;
        }

        /// <summary>
        /// Write-only switch: true restores the configured background key, false sets F3; the
        /// border brush is left as it was.
        /// </summary>
        private bool _enable
        {
            set
            {
                if (value)
                {
                    BorderExtension.SetBackgroundKey(border, this.MainBorderBackgroudKey);
                }
                else
                {
                    BorderExtension.SetBackgroundKey(border, BrushKeys.F3);
                }
            }
        }

        /// <summary>
        /// 设置线性
        /// </summary>
        /// <param name="type"></param>
        private void SetLineType(int type)
        {
            // StrokeDashArray entries are multiples of the stroke thickness. {1,0} draws solid,
            // {3,1} draws dashes of 3 with gaps of 1, and {1.5,1.5} draws equal dashes and gaps.
            // Any other type falls to default and changes nothing.
            switch (type)
            {
                case 0:
                    lineType = 0;
                    this.line.StrokeDashArray = new DoubleCollection() { 1, 0 };
                    break;
                case 1:
                    lineType = 1;
                    this.line.StrokeDashArray = new DoubleCollection() { 3, 1 };
                    break;
                case 2:
                    lineType = 2;
                    this.line.StrokeDashArray = new DoubleCollection() { 1.5, 1.5 };
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same shaping as the color popup, but without DPI scaling, so the screen bounds and the
        /// point stay in physical pixels and the box is 96 by 104. Shift is 102 plus the popup's
        /// HorizontalOffset minus the distance to the monitor's right edge. With monitor X 0, width
        /// 1920 and point X 1900, that is 102 - 20 = 82, putting the top notch tip at x 107. With
        /// under 110 units of room below, the notch moves to the bottom edge.
        /// </summary>
        private void border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.palettePop.IsOpen = !this.palettePop.IsOpen;
            Point pOS = this.palettePop.PointToScreen(new Point(0, 24));
            var scr = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)pOS.X, (int)pOS.Y));
            //水平副屏的大小（有多宽）
            var scr_with = scr.Bounds.Width;
            //垂直副屏的大小(有多高）
            var scr_Height = scr.Bounds.Height;

            var doubleId = 102 + this.palettePop.HorizontalOffset;
            var horizontalOffsetX = doubleId - scr.Bounds.X - (scr_with - pOS.X);
            if (horizontalOffsetX < 0)
            {
                horizontalOffsetX = 0;
            }
            if (scr_Height - (pOS.Y - scr.Bounds.Y) < 110)
            {
                PathFigure star = new PathFigure();
                star.StartPoint = new Point(5, 5);
                star.Segments.Add(new LineSegment(new Point(92, 5), true));
                star.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(96, 100), true));
                star.Segments.Add(new ArcSegment(new Point(92, 104), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] linePoints = new Point[] { new Point(25 + horizontalOffsetX, 104), new Point(20 + horizontalOffsetX, 109), new Point(15 + horizontalOffsetX, 104), new Point(5, 104) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(linePoints);
                star.Segments.Add(polyLineSegment);
                star.Segments.Add(new ArcSegment(new Point(0, 100), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(0, 9), true));
                star.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(star);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                PathFigure star = new PathFigure();
                star.StartPoint = new Point(5, 5);
                Point[] linePoints = new Point[] { new Point(20 + horizontalOffsetX, 5), new Point(25 + horizontalOffsetX, 0), new Point(30 + horizontalOffsetX, 5), new Point(92, 5) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(linePoints);
                star.Segments.Add(polyLineSegment);
                star.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(96, 100), true));
                star.Segments.Add(new ArcSegment(new Point(92, 104), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(5, 104), true));
                star.Segments.Add(new ArcSegment(new Point(0, 100), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(0, 9), true));
                star.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(star);
                this.BorderPath.Data = pathGeometry;
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored unless the selection is a ListBoxItem whose Tag's string form parses as an
            // int. A cleared selection gives null here and does nothing.
            var SelectedItem = (sender as ListBox).SelectedItem as ListBoxItem;
            int lineTypeNumber;
            if (SelectedItem != null && SelectedItem.Tag != null && int.TryParse(SelectedItem.Tag.ToString(), out lineTypeNumber))
                this.LineType = lineTypeNumber;
        }

        /// <summary>
        /// Assigns brushes straight from Theme.Brushes, so only the next MouseLeave puts the main
        /// keys back.
        /// </summary>
        private void boder_MouseEnter(object sender, MouseEventArgs e)
        {
            this.border.BorderBrush = Theme.Brushes[this.MainBorderMouseEnterBorderBrushKey];
            this.border.Background = Theme.Brushes[this.MainBorderMouseEnterBackgroundBrushKey];
        }

        private void boder_MouseLeave(object sender, MouseEventArgs e)
        {
            this.border.BorderBrush = Theme.Brushes[this.MainBorderBrushKey];
            this.border.Background = Theme.Brushes[this.MainBorderBackgroudKey];
        }

        public void RefreshUI()
        {
            // Does nothing while disabled, leaving the F3 background in place.
            if (this.IsEnabled)
            {
                BorderExtension.SetBackgroundKey(this.border, this.MainBorderBackgroudKey);
                BorderExtension.SetBorderBrushKey(this.border, this.MainBorderBrushKey);
            }
        }

        /// <summary>
        /// 选择器隐藏
        /// </summary>
        public void HidePopup()
        {
            // Closes unconditionally, unlike the border click, which toggles.
            this.palettePop.IsOpen = false;
        }
    }
}
