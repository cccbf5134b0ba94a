/*
 * Popup around a color palette (PLColor). Picks made in the palette are raised again through
 * ColorBorderMouseUp, and SetSelectedColorBorder passes a key back down to highlight. ShowPopup
 * toggles IsOpen and then redraws BorderPath as a rounded outline with a small arrow notch. It
 * uses the DPI scale captured in the constructor to put the anchor's screen position into the same
 * units as the monitor bounds. The notch goes on the top edge when there is enough room below the
 * anchor and on the bottom edge otherwise, and it shifts sideways as the anchor nears the
 * monitor's right side.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.UI;
using WF = System.Windows.Forms;


namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ColorAndOpacityPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndOpacityPopup : Popup
    {
        /// <summary>
        /// Defaults to the theme's Red6 brush until a value is set.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty =
           DependencyProperty.Register("BorderInBackgroud", typeof(Brush), typeof(ColorAndOpacityPopup), 
           new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        public event Action<string> ColorBorderMouseUp;

        public ColorAndOpacityPopup()
        {
            InitializeComponent();

            // Read once per instance, so every later ShowPopup call divides by this value.
            _colorOpacityDpiScale = Util.OS.dpi_scale;
            PLColor.BorderMouseUp += PLColor_BorderMouseUp;
        }

        private void PLColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        /// <summary>
        /// 当前桌面缩放比例不是100%或不同显示器之间分辨率不相同时
        /// 需要重新计算Popup的位置
        /// </summary>
        double _colorOpacityDpiScale = 1;
        public void ShowPopup(Border border)
        {
            IsOpen = !IsOpen;
            // Screen position 24 units below the anchor's top-left corner, in device pixels.
            Point point = border.PointToScreen(new Point(0, 24));
            // Screen lookup takes device pixels, so the monitor is found before the point is
            // scaled.
            WF.Screen screen = WF.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            point = new Point(point.X / _colorOpacityDpiScale, point.Y / _colorOpacityDpiScale);

            var width = screen.Bounds.Width / _colorOpacityDpiScale;
            var height = screen.Bounds.Height / _colorOpacityDpiScale;
            //当stackpanel的padding变化时也需要修改offset
            var offset = 273 + HorizontalOffset - screen.Bounds.X / _colorOpacityDpiScale - (width - point.X);
            offset = offset < 0 ? 0 : offset;
            // Room from the anchor point down to the bottom of its monitor. Below 370 units the
            // notch is drawn on the bottom edge, otherwise on the top edge.
            if (height - (point.Y - screen.Bounds.Y / _colorOpacityDpiScale) < 370)
            {
                PathFigure pf = new PathFigure();
                pf.StartPoint = new Point(5, 5);
                pf.Segments.Add(new LineSegment(new Point(267, 5), true));
                pf.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new Point(271, 360), true));
                pf.Segments.Add(new ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                // Walks the bottom edge from right to left, dipping to y 369 for the notch before
                // reaching the left corner.
                Point[] ptArr = new Point[] {
                    new Point(30 + offset,364),
                    new Point(25 + offset,369),
                    new Point(20 + offset,364),
                    new Point(5, 364) };
                PolyLineSegment pl = new PolyLineSegment();
                pl.Points = new PointCollection(ptArr);

                pf.Segments.Add(pl);
                pf.Segments.Add(new ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new Point(0, 9), true));
                pf.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry pg = new PathGeometry();
                pg.Figures.Add(pf);
                BorderPath.Data = pg;
            }
            else
            {
                PathFigure pf = new PathFigure();
                pf.StartPoint = new Point(5, 5);

                // Here the notch rises to y 0 on the top edge, between the start corner and the
                // top-right corner.
                Point[] ptArr = new Point[] {
                    new Point(20 + offset,5),
                    new Point(25 + offset,0),
                    new Point(30 + offset,5),
                    new Point(267, 5) };
                PolyLineSegment pl = new PolyLineSegment();
                pl.Points = new PointCollection(ptArr);

                pf.Segments.Add(pl);
                pf.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new Point(271, 360), true));
                pf.Segments.Add(new ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new Point(5, 364), true));
                pf.Segments.Add(new ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new Point(0, 9), true));
                pf.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry pg = new PathGeometry();
                pg.Figures.Add(pf);
                BorderPath.Data = pg;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            // Null or empty keys are ignored, so the palette keeps its current highlight.
            if (!string.IsNullOrEmpty(brushKey))
            {
                PLColor.SetSelectedColorBorder(brushKey);
            }
        }
    }
}
