/*
 * Two WPF user controls for picking a chart line's dash style and its thickness. Each shows a
 * small themed border button, and each click on it toggles a popup list and rebuilds the outline
 * path drawn around that popup. The outline gets a pointer arrow on its top or bottom edge
 * depending on how much screen room is left below, and the arrow moves right when the popup would
 * run past the screen's right edge. Choosing a list item whose Tag parses as an integer updates
 * the line shape and raises the control's change event. Brush keys kept in fields are looked up in
 * Theme.Brushes on hover and leave, and the F3 key replaces the background while the control is
 * disabled.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// LineSelectControl.xaml 的交互逻辑
    /// </summary>
    public partial class LineSelectControl : UserControl
    {
        /// <summary>
        /// Backing value for LineType. Only SetLineType writes it, and only for the three
        /// DrawLineType values, so it starts at SolidLine (0).
        /// </summary>
        private int lineType;

        private int _buttonBorderThickness = 1;
        /// <summary>
        /// These defaults are only stored; setters, RefreshUI and the hover, leave and enable
        /// handlers are what apply them to border.
        /// </summary>
        private string _mainBorderBackgroudKey = BrushKeys.F1;
        private string _mainBorderBrushKey = BrushKeys.L2;
        private string _mainBorderMouseEnterBackgroundBrushKey = BrushKeys.F4;
        private string _mainBorderMouseEnterBorderBrushKey = BrushKeys.L4;
        private int _mainBorderWidth = 28;
        private int _mainBorderHeight = 24;
        /// <summary>
        /// A new value first raises LineTypeChangedEvent, so handlers that read LineType still see
        /// the old value. SetLineType then updates the field and the dash pattern, and the list
        /// selection moves to the same index. Assigning the current value does nothing and raises
        /// no event.
        /// </summary>
        public int LineType
        {
            get
            {
                return lineType;
            }
            set
            {
                if (lineType != value)
                {
                    if (LineTypeChangedEvent != null)
                    {
                        LineTypeChangedEvent(this, value);
                    }
                    SetLineType(value);
                    // The value is used directly as the list index; for example DottedLine2 (2)
                    // selects the third item of LineTypeLB.
                    LineTypeLB.SelectedIndex = value;
                }

            }
        }
        /// <summary>
        /// Raised with the control and the requested type before the field and the dash pattern
        /// change.
        /// </summary>
        public event Action<LineSelectControl, int> LineTypeChangedEvent;

        public LineSelectControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Keeps border's background in step with IsEnabled through the write-only _enable
        /// property.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _enable = IsEnabled;
        }

        /// <summary>
        /// Write-only switch: true restores the configured background key and false applies F3. The
        /// border brush is left as it is.
        /// </summary>
        private bool _enable
        {
            set
            {
                if (value == true)
                {
                    border.SetBackgroundKey(MainBorderBackgroudKey);                
                }
                else
                {
                    border.SetBackgroundKey(BrushKeys.F3);
                }
            }
        }

        /// <summary>
        /// Applies a uniform border width. A value of 0 also squares the corners, and a later
        /// non-zero value does not bring the radius back.
        /// </summary>
        public int ButtonBorderThickness
        {
            get
            {
                return _buttonBorderThickness;
            }
            set
            {
                _buttonBorderThickness = value;
                border.BorderThickness = new Thickness(value);
                if (_buttonBorderThickness == 0)
                {
                    border.CornerRadius = new CornerRadius(0);
                }
            }
        }

        /// <summary>
        /// Assigns the resolved brush to border at once and also passes the key to
        /// SetBackgroundKey. The stored key is what the leave handler, _enable and RefreshUI apply
        /// again later.
        /// </summary>
        public string MainBorderBackgroudKey
        {
            get
            {
                return _mainBorderBackgroudKey;
            }
            set
            {
                _mainBorderBackgroudKey = value;
                border.Background = Theme.Brushes[value];
                border.SetBackgroundKey(value);
            }
        }

        /// <summary>
        /// The stored key is used again by the leave handler and RefreshUI.
        /// </summary>
        public string MainBorderBrushKey
        {
            get
            {
                return _mainBorderBrushKey;
            }
            set
            {
                _mainBorderBrushKey = value;
                border.SetBorderBrushKey(value);
            }
        }
       
        /// <summary>
        /// Only stored. boder_MouseEnter reads it on each enter, so a change shows at the next
        /// hover.
        /// </summary>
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
        /// <summary>
        /// Only stored. boder_MouseEnter reads it, so a change shows at the next hover.
        /// </summary>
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
        /// The size is both remembered and written straight to border.
        /// </summary>
        public int MainBorderWidth
        {
            get
            {
                return _mainBorderWidth;
            }
            set
            {
                _mainBorderWidth = value;
                border.Width = value;
            }
        }

        public int MainBorderHeight
        {
            get
            {
                return _mainBorderHeight;
            }
            set
            {
                _mainBorderHeight = value;
                border.Height = value;
            }
        }

        /// <summary>
        /// Toggles the popup and then, on every click including the one that closes it, replaces
        /// BorderPath's outline. The outline is a box 96 wide with 4-unit rounded corners and a
        /// small triangular arrow. Only the outline is redrawn; the popup's offsets are not changed
        /// here.
        /// </summary>
        private void border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            palettePop.IsOpen = !palettePop.IsOpen;
            // The reference point lies 24 units below the popup's origin, in screen coordinates.
            // Screen.FromPoint picks the monitor that holds it, so the bounds below belong to that
            // monitor.
            System.Windows.Point p = palettePop.PointToScreen(new System.Windows.Point(0, 24));
            
            System.Windows.Forms.Screen scr=System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)p.X,(int)p.Y));
            
            double alignWidth = scr.Bounds.Width;
            double alignHeight = scr.Bounds.Height;
            double horizontalOffset = 102 + palettePop.HorizontalOffset;
            // rightBorder is how far 102 plus the popup's HorizontalOffset reaches past the
            // screen's right edge. For example, bounds X 0, width 1920, p.X 1850 and offset 0 give
            // 102 - 0 - 70 = 32, so the arrow shifts 32 right. With p.X 1000 the result is
            // negative and clamps to 0.
            double rightBorder =horizontalOffset-scr.Bounds.X-(alignWidth-p.X);
            if (rightBorder < 0) rightBorder = 0;
            // The room below is the screen height minus p's distance from the screen top. For
            // example, height 1080, top 0 and p.Y 1000 leave 80, which is under 110, so the arrow
            // goes on the bottom edge. 110 is one more than the bottom arrow tip's y of 109.
            if ((alignHeight - (p.Y - scr.Bounds.Y)) < 110)
            {
                // Bottom-arrow outline, traced clockwise from (5,5): the top edge, then the right
                // side, then the bottom edge running left. Its tip at (20+rightBorder,109) sits
                // below the box bottom at 104.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new System.Windows.Point(5, 5);
                figure.Segments.Add(new LineSegment(new System.Windows.Point(92, 5), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(96, 100), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 104), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                //图形外边框的底边
                System.Windows.Point[] points = {new System.Windows.Point(25+rightBorder,104),
                                                new System.Windows.Point(20+rightBorder,109), 
                                                new System.Windows.Point(15+rightBorder,104),
                                                new System.Windows.Point(5,104)};
                //添加折线段
                PolyLineSegment segment = new PolyLineSegment();
                segment.Points = new PointCollection(points);
                figure.Segments.Add(segment);

                //图形左下角圆弧
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 100), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                //图形左上角圆弧
                figure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                // The last arc ends at the start point (5,5), so the outline meets itself without
                // IsClosed being set.
                PathGeometry figuregeometry = new PathGeometry();
                figuregeometry.Figures.Add(figure);
                BorderPath.Data = figuregeometry;
                
            }
            else
            {
                // Top-arrow outline: the top edge rises to a tip at (25+rightBorder,0) above the
                // box top at 5, then runs round the right, bottom and left sides.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new System.Windows.Point(5, 5);

                //图形外边框的顶边
                System.Windows.Point[] points = {new System.Windows.Point(20+rightBorder,5),
                                                new System.Windows.Point(25+rightBorder,0), new System.Windows.Point(30+rightBorder,5),
                                                new System.Windows.Point(92, 5)};

                //添加折线段
                PolyLineSegment segment = new PolyLineSegment();
                segment.Points = new PointCollection(points);
                figure.Segments.Add(segment);

                //图形右上角圆弧
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(96, 100), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 104), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(5, 104), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 100), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry figuregeometry = new PathGeometry();
                figuregeometry.Figures.Add(figure);
                BorderPath.Data = figuregeometry;
            }
        }

        //Listbox===================================================================================
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // A selection that is not a ListBoxItem, a null Tag, or a Tag whose text is not an
            // integer leaves LineType unchanged. Otherwise the Tag, not the item's index, becomes
            // the new type.
            ListBoxItem item = ((System.Windows.Controls.ListBox)sender).SelectedItem as ListBoxItem;
            int tag;
            if (item != null && item.Tag != null)
            {
                if (int.TryParse(item.Tag.ToString(), out tag))
                {
                    LineType = tag;
                }
            }
        }

        /// <summary>
        /// Hover brushes are looked up by key on each enter.
        /// </summary>
        private void boder_MouseEnter(object sender, MouseEventArgs e)
        {
            border.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
            border.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
        }

        /// <summary>
        /// Puts back the normal brushes from the stored keys.
        /// </summary>
        private void boder_MouseLeave(object sender, MouseEventArgs e)
        {
            border.BorderBrush = Theme.Brushes[MainBorderBrushKey];
            border.Background = Theme.Brushes[MainBorderBackgroudKey];
        }

        /// <summary>
        /// Maps a type to the line's StrokeDashArray, whose entries are multiples of the stroke
        /// thickness. {1,0} has no gap, so the line is solid; {3,1} gives dashes 3 long with gaps
        /// of 1; {1.5,1.5} gives equal dashes and gaps. Any other number returns early and leaves
        /// both lineType and the pattern unchanged.
        /// </summary>
        private void SetLineType(int type)
        {
            switch (type)
            {
                case DrawLineType.SolidLine:
                    lineType = DrawLineType.SolidLine;
                    line.StrokeDashArray = new DoubleCollection() { 1, 0 };
                    break;
                case DrawLineType.DottedLine1:
                    lineType = DrawLineType.DottedLine1;
                    line.StrokeDashArray = new DoubleCollection() { 3, 1 };
                    break;
                case DrawLineType.DottedLine2:
                    lineType = DrawLineType.DottedLine2;
                    line.StrokeDashArray = new DoubleCollection() { 1.5, 1.5 };
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Applies the stored background and border-brush keys again. It does nothing while the
        /// control is disabled, so the F3 background set by _enable stays.
        /// </summary>
        public void RefreshUI()
        {
            if(this.IsEnabled)
            {               
                border.SetBackgroundKey(MainBorderBackgroudKey);
                border.SetBorderBrushKey(MainBorderBrushKey);
            }
        }

        /// <summary>
        /// Closes the popup without rebuilding its outline. The next click opens it again and
        /// redraws the outline.
        /// </summary>
        public void HidePopup()
        {
            palettePop.IsOpen = false;
        }

        /// <summary>
        /// Dash-style codes. The LineType setter also uses these values as LineTypeLB indices.
        /// </summary>
        public class DrawLineType
        {
            public const int SolidLine = 0; //---------实线
            public const int DottedLine1 = 1; //------ --虚线1
            public const int DottedLine2 = 2;//虚线2
        }
    }

    /// <summary>
    /// LineThicknessSelector.xaml 的交互逻辑
    /// </summary>
    public partial class LineThicknessSelector : UserControl
    {
        /// <summary>
        /// Starts at 1, and the setter never stores a value below 1.
        /// </summary>
        private int lineThickness = 1;

        /// <summary>
        /// A positive value sets the stroke and selects item value-1, so a thickness of 3 selects
        /// index 2. Zero or a negative value resets the stroke to 1 and clears the selection with
        /// -1. This setter raises no event; only ListBox_SelectionChanged raises
        /// LineThicknessChangedEvent.
        /// </summary>
        public int LineThickness
        {
            get
            {
                return lineThickness;
            }
            set
            {
                if (value > 0)
                {
                    lineThickness = value;
                    MainLine.StrokeThickness = value;
                    ThicknessLB.SelectedIndex = value - 1;
                }
                else
                {
                    lineThickness = 1;
                    MainLine.StrokeThickness = 1;
                    ThicknessLB.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// These defaults are only stored; _buttonBorderBackgroudKey backs MainBorderBackgroudKey.
        /// </summary>
        private Thickness _mainBorderThickness = new Thickness(1);
        private string _buttonBorderBackgroudKey = BrushKeys.F1;
        private string _mainBorderBrushKey = BrushKeys.L2;
        private string _mainBorderMouseEnterBackgroundBrushKey = BrushKeys.F4;
        private string _mainBorderMouseEnterBorderBrushKey = BrushKeys.L4;
        private int _mainBorderWidth = 20;
        private int _mainBorderHeight = 16;
        private CornerRadius _cornerRadius = new CornerRadius(2);

        public LineThicknessSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Same toggle-and-redraw logic as in LineSelectControl, but for a taller outline whose box
        /// bottom is at 139 and whose bottom arrow tip is at 144.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PalettePop.IsOpen = !PalettePop.IsOpen;
            System.Windows.Point p = PalettePop.PointToScreen(new System.Windows.Point(0, 24));

            System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)p.X, (int)p.Y));

            double alignWidth = scr.Bounds.Width;
            double alignHeight = scr.Bounds.Height;
            double horizontalOffset = 102 + PalettePop.HorizontalOffset;
            double rightBorder = horizontalOffset - scr.Bounds.X - (alignWidth - p.X);
            if (rightBorder < 0) rightBorder = 0;
            // 145 is one more than the bottom arrow tip's y. For example, 140 pixels left below
            // gives the bottom arrow, and 200 gives the top one.
            if ((alignHeight - (p.Y - scr.Bounds.Y)) < 145)
            {
                PathFigure figure = new PathFigure();
                figure.StartPoint = new System.Windows.Point(5, 5);
                figure.Segments.Add(new LineSegment(new System.Windows.Point(92, 5), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(96, 135), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 139), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                //图形外边框的底边
                System.Windows.Point[] points = {new System.Windows.Point(25+rightBorder,139),
                                                new System.Windows.Point(20+rightBorder,144), 
                                                new System.Windows.Point(15+rightBorder,139),
                                                new System.Windows.Point(5,139)};
                //添加折线段
                PolyLineSegment segment = new PolyLineSegment();
                segment.Points = new PointCollection(points);
                figure.Segments.Add(segment);

                //图形左下角圆弧
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 135), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                //图形左上角圆弧
                figure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry figuregeometry = new PathGeometry();
                figuregeometry.Figures.Add(figure);
                BorderPath.Data = figuregeometry;

            }
            else
            {
                PathFigure figure = new PathFigure();
                figure.StartPoint = new System.Windows.Point(5, 5);

                //图形外边框的顶边
                System.Windows.Point[] points = {new System.Windows.Point(20+rightBorder,5),
                                                new System.Windows.Point(25+rightBorder,0), new System.Windows.Point(30+rightBorder,5),
                                                new System.Windows.Point(92, 5)};

                //添加折线段
                PolyLineSegment segment = new PolyLineSegment();
                segment.Points = new PointCollection(points);
                figure.Segments.Add(segment);

                //图形右上角圆弧
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(96, 135), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 139), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(5, 139), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 135), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry figuregeometry = new PathGeometry();
                figuregeometry.Figures.Add(figure);
                BorderPath.Data = figuregeometry;
            }
        }

        //Listbox===================================================================================
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Unlike LineSelectControl, this handler raises the event after the property is set,
            // and it raises it even when the tag equals the current thickness. A Tag of 0 or less
            // goes to the event unchanged, while LineThickness falls back to 1.
            ListBoxItem item = ((System.Windows.Controls.ListBox)sender).SelectedItem as ListBoxItem;
            int tag = 0;

            if (item != null && item.Tag != null)
            {
                if (int.TryParse(item.Tag.ToString(), out tag))
                {
                    LineThickness = tag;

                    if (LineThicknessChangedEvent != null)
                    {
                        LineThicknessChangedEvent(this, tag);
                    }
                }
            }
        }

        /// <summary>
        /// Hover brushes are looked up by key on each enter, so key changes apply at the next
        /// hover.
        /// </summary>
        private void MainBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
        }

        /// <summary>
        /// Puts back the normal brushes from the stored keys.
        /// </summary>
        private void MainBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[MainBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderBackgroudKey];
        }

        /// <summary>
        /// Keeps MainBorder's background in step with IsEnabled through _enable.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _enable = IsEnabled;
        }

        /// <summary>
        /// Write-only switch: true restores the configured background key and false applies F3.
        /// </summary>
        private bool _enable
        {
            set
            {
                if (value == true)
                {
                    MainBorder.SetBackgroundKey(MainBorderBackgroudKey);
                }
                else
                {
                    MainBorder.SetBackgroundKey(BrushKeys.F3);
                }
            }
        }

        /// <summary>
        /// The comparison with Thickness(0) needs all four sides to be zero, so for example
        /// (0,0,0,1) keeps the corners. A later non-zero value does not bring the radius back.
        /// </summary>
        public Thickness MainBorderThickness
        {
            get
            {
                return _mainBorderThickness;
            }
            set
            {
                _mainBorderThickness = value;
                MainBorder.BorderThickness = value;
                if (value == new Thickness(0))
                {
                    MainBorder.CornerRadius = new CornerRadius(0);
                }
            }
        }

        /// <summary>
        /// Unlike LineSelectControl's version, this setter calls only SetBackgroundKey and assigns
        /// no brush directly.
        /// </summary>
        public string MainBorderBackgroudKey
        {
            get
            {
                return _buttonBorderBackgroudKey;
            }
            set
            {
                _buttonBorderBackgroudKey = value;
                MainBorder.SetBackgroundKey(value);
            }
        }

        public string MainBorderBrushKey
        {
            get
            {
                return _mainBorderBrushKey;
            }
            set
            {
                _mainBorderBrushKey = value;
                MainBorder.SetBorderBrushKey(value);
            }
        }
      
        /// <summary>
        /// Only stored and read on the next MouseEnter.
        /// </summary>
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

        public int MainBorderWidth
        {
            get
            {
                return _mainBorderWidth;
            }
            set
            {
                _mainBorderWidth = value;
                MainBorder.Width = value;
            }
        }

        public int MainBorderHeight
        {
            get
            {
                return _mainBorderHeight;
            }
            set
            {
                _mainBorderHeight = value;
                MainBorder.Height = value;
            }
        }

        /// <summary>
        /// Only stores the value; this setter leaves MainBorder.CornerRadius as it is.
        /// </summary>
        public CornerRadius MainCornerRadius
        {
            get
            {
                return _cornerRadius;
            }
            set
            {
                _cornerRadius = value;
            }
        }

        /// <summary>
        /// Raised from ListBox_SelectionChanged with the parsed tag, after LineThickness has been
        /// set.
        /// </summary>
        public event Action<LineThicknessSelector, int> LineThicknessChangedEvent;

        /// <summary>
        /// Applies the stored keys again only while enabled, so a disabled control keeps its F3
        /// background.
        /// </summary>
        public void RefreshUI()
        {
            if(IsEnabled)
            {                
                MainBorder.SetBorderBrushKey(MainBorderBrushKey);                
                MainBorder.SetBackgroundKey(MainBorderBackgroudKey);
            }
        }
               
        /// <summary>
        /// Closes the popup. The outline is rebuilt on the next click.
        /// </summary>
        public void HidePopup()
        {
            PalettePop.IsOpen = false;
        }
    }
}
