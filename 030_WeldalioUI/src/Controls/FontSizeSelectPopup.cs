/*
 * Draws the outline of a drop-down box for a font size list, with a small pointer notch facing the
 * button it opened from. Each call to ShowFontSizeSelectPopup toggles IsOpen, converts the
 * button's screen position using a DPI scale cached at construction, and rebuilds the outline in
 * BorderPath. The notch goes on the bottom edge when too little room remains below the button,
 * otherwise on the top edge, and it shifts right as the button nears its screen's right edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// FontSizeSelectPopup.xaml 的交互逻辑
    /// </summary>
    public partial class FontSizeSelectPopup : Popup
    {
        /// <summary>
        /// DPI 缩放比例
        /// </summary>
        private double _fontSizeSelectDpiScale = 1.0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FontSizeSelectPopup()
        {
            InitializeComponent();
            // Read once here and reused for every later showing, so all screen arithmetic in this
            // instance uses one scale.
            _fontSizeSelectDpiScale = WeldalioOSHelpers.GetDpiScale();
        }

        /// <summary>
        /// 显示字体选择列表
        /// </summary>
        /// <param name="border"></param>
        public void ShowFontSizeSelectPopup(Border border)
        {
            // Toggling lets one call both open and close the list; the outline below is rebuilt in
            // either case.
            this.IsOpen = !this.IsOpen;

            // 获取主边框基于屏幕左上角的坐标值
            var center = border.PointToScreen(new Point(0, 24));
            // 获取当前屏幕
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)center.X, (int)center.Y));
            // 缩放
            center = new Point(center.X / _fontSizeSelectDpiScale, center.Y / _fontSizeSelectDpiScale);
            // Screen bounds and the point from PointToScreen are both divided by the same scale,
            // so at 1.5 a 2880-pixel-wide screen becomes 1920 units, comparable with the scaled
            // point.
            double screenWidth = screen.Bounds.Width / _fontSizeSelectDpiScale;
            double screenHeigth = screen.Bounds.Height / _fontSizeSelectDpiScale;
            // box左边距
            double x = 50 + HorizontalOffset;
            // mainLeft is x minus the point's distance to its screen's right edge: with the screen
            // at X 1920 and 1920 wide, a point at 3800 lies 40 from the edge, giving 50 - 40 = 10
            // with no HorizontalOffset; farther than x from the edge it goes negative and is
            // clamped to 0.
            double mainLeft = x - screen.Bounds.X / _fontSizeSelectDpiScale - (screenWidth - center.X);
            if (mainLeft < 0)
            {
                mainLeft = 0;
            }

            // The room between the point and the bottom of its screen picks the notch side; the
            // outline reaches y 242, so with less than 243 units left, for example 180 on a
            // 1080-high screen with the point at 900, the notch is drawn on the bottom edge.
            if (screenHeigth - (center.Y - screen.Bounds.Y / _fontSizeSelectDpiScale) < 243)
            {
                // A rectangle from (0,5) to (48,237) with corners rounded by 4-unit arcs, traced
                // clockwise; the bottom edge is broken by a 10-wide notch whose tip is at (25 +
                // mainLeft, 242), pointing down.
                PathFigure myPath = new PathFigure();
                myPath.StartPoint = new Point(5, 5);
                myPath.Segments.Add(new LineSegment(new Point(44, 5), true));
                myPath.Segments.Add(new ArcSegment(new Point(48, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                myPath.Segments.Add(new LineSegment(new Point(48, 233), true));
                myPath.Segments.Add(new ArcSegment(new Point(44, 237), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] points = { new Point(30 + mainLeft, 237), new Point(25 + mainLeft, 242), new Point(20 + mainLeft, 237), new Point(5, 237) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(points);
                myPath.Segments.Add(polyLineSegment);
                myPath.Segments.Add(new ArcSegment(new Point(0, 233), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                myPath.Segments.Add(new LineSegment(new Point(0, 9), true));
                myPath.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(myPath);
                //set the Path.Data (Geometry) property to our PathGeometry
                this.BorderPath.Data = myPathGeometry;
            }
            else
            {
                // Same rectangle and corners, but the notch sits on the top edge with its tip at
                // (25 + mainLeft, 0), pointing up.
                PathFigure myPath2 = new PathFigure();
                myPath2.StartPoint = new Point(5, 5);
                Point[] points2 = { new Point(20 + mainLeft, 5), new Point(25 + mainLeft, 0), new Point(30 + mainLeft, 5), new Point(44, 5) };
                PolyLineSegment polyLineSegment2 = new PolyLineSegment();
                polyLineSegment2.Points = new PointCollection(points2);
                myPath2.Segments.Add(polyLineSegment2);
                myPath2.Segments.Add(new ArcSegment(new Point(48, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                myPath2.Segments.Add(new LineSegment(new Point(48, 233), true));
                myPath2.Segments.Add(new ArcSegment(new Point(44, 237), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                myPath2.Segments.Add(new LineSegment(new Point(5, 237), true));
                myPath2.Segments.Add(new ArcSegment(new Point(0, 233), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                myPath2.Segments.Add(new LineSegment(new Point(0, 9), true));
                myPath2.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry myPathGeometry2 = new PathGeometry();
                myPathGeometry2.Figures.Add(myPath2);
                //set the Path.Data (Geometry) property to our PathGeometry
                this.BorderPath.Data = myPathGeometry2;
            }
        }
    }
}
