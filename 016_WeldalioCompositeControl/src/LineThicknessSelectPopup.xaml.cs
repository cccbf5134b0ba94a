/*
 * Opens or closes the thickness list popup and redraws its outline: a rounded panel with a small
 * triangle that points back at the border which opened it. ShowThicknessPopup measures the
 * border's position on its monitor, turns it into scaled units with the scale captured at
 * construction, and picks which edge carries the triangle from the space left below the border. It
 * then assigns a new geometry to BorderPath.Data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Util;
using System.Windows.Forms;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// LineThicknessSelectPopup.xaml 的交互逻辑
    /// </summary>
    public partial class LineThicknessSelectPopup : Popup
    {
        /// <summary>
        /// Screen coordinates are divided by this scale; the constructor overwrites the starting
        /// value 1 with OS.dpi_scale.
        /// </summary>
        private double _lineThicknessSelectDpiScale = 1;

        public LineThicknessSelectPopup()
        {
            this.InitializeComponent();
            _lineThicknessSelectDpiScale = OS.dpi_scale;//调用Hevo.Util.OS 得到windows缩放比例
        }

        /// <summary>
        /// 显示popup
        /// </summary>
        /// <param name="border"></param>
        public void ShowThicknessPopup(Border border)
        {
            // The popup is toggled, so clicking the button while the popup is open closes it; the
            // geometry is still recomputed after closing.
            this.IsOpen = !this.IsOpen;
            //得到border左下角在屏幕的位置
            Point btnPoint = border.PointToScreen(new Point(0, 24));
            //获得border所在的屏幕
            Screen btnScreen = Screen.FromPoint(new System.Drawing.Point((int)btnPoint.X, (int)btnPoint.Y));
            // The monitor lookup above uses device pixels, so the point is converted only
            // afterwards; at scale 2, X 2000 becomes 1000.
            btnPoint = new Point(btnPoint.X / _lineThicknessSelectDpiScale, btnPoint.Y / _lineThicknessSelectDpiScale);//除以windows屏幕缩放比例
            //得到btn所在屏幕的宽度和高度
            double screenWidth = btnScreen.Bounds.Width / _lineThicknessSelectDpiScale;
            double screenheight = btnScreen.Bounds.Height / _lineThicknessSelectDpiScale;
            //计算展示线条列表的三角形横坐标
            double horizontalOffsetAdjust = 50 + HorizontalOffset;
            //三角形正好在border中间
            double horizontalSJX = horizontalOffsetAdjust - btnScreen.Bounds.Left / _lineThicknessSelectDpiScale - (screenWidth - btnPoint.X);

            // At scale 1, on one 1920-wide monitor at Left 0 with HorizontalOffset 0, a border at
            // X 1880 gives 50 - 40 = 10, which moves the tip to X 35. Any border further than 50
            // units from the right edge goes negative and clamps to 0, leaving the tip at X 25.
            if (horizontalSJX < 0)
            {
                horizontalSJX = 0;
            }
            //如果border下方到屏幕底部的高度小于该popup的高度 即需要三角形在下侧
            if ((screenheight - (btnPoint.Y - btnScreen.Bounds.Top / _lineThicknessSelectDpiScale)) < 243)
            {
                // The outline is traced clockwise: across the top at Y 5, down the right side at X
                // 48 to Y 237, along the bottom, and up the left side at X 0, with 4-unit corner
                // arcs.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                figure.Segments.Add(new LineSegment(new Point(44, 5), true));
                figure.Segments.Add(new ArcSegment(new Point(48, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(48, 233), true));
                figure.Segments.Add(new ArcSegment(new Point(44, 237), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                // The bottom edge dips into a triangle 10 units wide whose tip, at Y 242, points
                // downward at X 25 + horizontalSJX.
                Point[] PathP = new Point[]{
                    new Point(30 + horizontalSJX, 237),
                    new Point(25 + horizontalSJX, 242),
                    new Point(20 + horizontalSJX, 237),
                    new Point(5, 237)
                };
                PolyLineSegment pLine = new PolyLineSegment();
                pLine.Points = new PointCollection(PathP);
                figure.Segments.Add(pLine);
                figure.Segments.Add(new ArcSegment(new Point(0, 233), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pg = new PathGeometry();
                pg.Figures.Add(figure);
                this.BorderPath.Data = pg;
            }
            //否则三角形在上侧
            else
            {
                // The same rounded panel, with the triangle in the top edge and its tip rising to
                // Y 0.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                Point[] PathP = new Point[]{
                   new Point(20 + horizontalSJX, 5), 
                   new Point(25 + horizontalSJX, 0), 
                   new Point(30 + horizontalSJX, 5),
                   new Point(44, 5)
                };
                PolyLineSegment pLine = new PolyLineSegment();
                pLine.Points = new PointCollection(PathP);
                figure.Segments.Add(pLine);
                figure.Segments.Add(new ArcSegment(new Point(48, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(48, 233), true));
                figure.Segments.Add(new ArcSegment(new Point(44, 237), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(5, 237), true));
                figure.Segments.Add(new ArcSegment(new Point(0, 233), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pg = new PathGeometry();
                pg.Figures.Add(figure);
                this.BorderPath.Data = pg;
            }
        }
    }
}
