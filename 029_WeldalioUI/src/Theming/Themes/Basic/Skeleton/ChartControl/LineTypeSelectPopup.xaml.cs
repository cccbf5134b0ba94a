/*
 * Provides the drop-down for choosing a line type. Each time it is shown, it redraws its outline
 * as a rounded 96 by 104 shape with a small triangular pointer. ShowLineTypePopup toggles the
 * popup and measures where the anchor border sits on its monitor, in units scaled by the DPI
 * factor cached at construction. From that position it decides whether the pointer goes on the top
 * or the bottom edge and how far it shifts right. The resulting geometry replaces BorderPath's
 * data.
 */
using Weldalio.DrawLineLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// LineTypeSelectPopup.xaml 的交互逻辑
    /// </summary>
    public partial class LineTypeSelectPopup : Popup
    {
        /// <summary>
        /// Starts at 1, so the divisions below leave values unchanged until the constructor reads
        /// the system scale; the scale is read only there.
        /// </summary>
        private double _lineTypeDpiScale = 1;
        public LineTypeSelectPopup()
        {
            InitializeComponent();
            _lineTypeDpiScale = WeldalioOSHelpers.GetDpiScale();
        }

        public void ShowLineTypePopup(Border border)
        {
            // Toggles first, so one call both opens and closes the popup; the outline is rebuilt
            // in either case.
            this.IsOpen = !this.IsOpen;
            // PointToScreen returns device pixels. The point 24 units below the border's top-left
            // picks the monitor and is then divided by the scale to match the popup's units.
            var center = border.PointToScreen(new Point(0, 24));
            Screen sm = Screen.FromPoint(new System.Drawing.Point((int)center.X, (int)center.Y));
            center = new Point(center.X / _lineTypeDpiScale, center.Y / _lineTypeDpiScale);

            // These hold the monitor's width and height rather than its edge coordinates, so the
            // monitor origin is subtracted in the formulas below.
            double right = sm.Bounds.Width / _lineTypeDpiScale;
            double bottom = sm.Bounds.Height / _lineTypeDpiScale;
            double fourbHorizontalOffset = this.HorizontalOffset + 102;

            // Equals HorizontalOffset + 102 minus the distance from the anchor to the monitor's
            // right edge. Example at scale 1, with a monitor at X=0 and width 1920: an anchor at X
            // 1900 gives 102 - 20 = 82, while an anchor at X 500 gives a negative result that is
            // clamped to 0.
            double arrowOffsetX = fourbHorizontalOffset - sm.Bounds.X / _lineTypeDpiScale - (right - center.X);
            if (arrowOffsetX < 0)
            {
                arrowOffsetX = 0;
            }
            // This is the distance from the anchor to the monitor's bottom edge. Under 110 units,
            // the outline is drawn with its pointer on the bottom edge; otherwise the pointer sits
            // on the top edge.
            if (bottom - (center.Y - sm.Bounds.Y / _lineTypeDpiScale) < 110)
            {
                var myPathFigure = new PathFigure();
                myPathFigure.StartPoint = new Point(5, 5);
                myPathFigure.Segments.Add(
                  new LineSegment(new Point(92, 5), true /* IsStroked */));
                myPathFigure.Segments.Add(
                      new ArcSegment(new Point(96, 9), new System.Windows.Size(4, 4), 0.0, false,
                                        System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                myPathFigure.Segments.Add(
                    new LineSegment(new Point(96, 100), true /* IsStroked */));
                myPathFigure.Segments.Add(
                   new ArcSegment(new Point(92, 104), new System.Windows.Size(4, 4), 0.0, false,
                                     System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                // The pointer's tip is at (20 + offset, 109), below the bottom edge at y 104, and
                // its base spans x 15 to 25 plus the offset.
                var xie = new Point[]{
                    new Point(25+arrowOffsetX,104),new Point(20+arrowOffsetX,109),new Point(15+arrowOffsetX,104),
                    new Point(5,104)};
                System.Windows.Media.PolyLineSegment polyLineSegment = new System.Windows.Media.PolyLineSegment();
                polyLineSegment.Points = new System.Windows.Media.PointCollection(xie);
                myPathFigure.Segments.Add(polyLineSegment);
                myPathFigure.Segments.Add(
                       new ArcSegment(new Point(0, 100), new System.Windows.Size(4, 4), 0.0, false,
                                         System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                myPathFigure.Segments.Add(
                        new LineSegment(new Point(0, 9), true /* IsStroked */));
                myPathFigure.Segments.Add(
                       new ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0.0, false,
                                         System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(myPathFigure);
                BorderPath.Data = myPathGeometry;
            }
            else
            {
                var myPathFigure = new PathFigure();
                myPathFigure.StartPoint = new Point(5, 5);
                // The pointer's tip is at (25 + offset, 0), above the top edge at y 5, and its
                // base spans x 20 to 30 plus the offset.
                var arr = new Point[]{
                      new Point(20+arrowOffsetX,5),new Point(25+arrowOffsetX,0),new Point(30+arrowOffsetX,5),
                      new Point(92,5)};
                System.Windows.Media.PolyLineSegment polyLineSegment = new System.Windows.Media.PolyLineSegment();
                polyLineSegment.Points = new System.Windows.Media.PointCollection(arr);
                myPathFigure.Segments.Add(polyLineSegment);
                myPathFigure.Segments.Add(
                      new ArcSegment(new Point(96, 9), new System.Windows.Size(4, 4), 0.0, false,
                                        System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                myPathFigure.Segments.Add(
                    new LineSegment(new Point(96, 100), true /* IsStroked */));
                myPathFigure.Segments.Add(
                   new ArcSegment(new Point(92, 104), new System.Windows.Size(4, 4), 0.0, false,
                                     System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                myPathFigure.Segments.Add(
                  new LineSegment(new Point(5, 104), true /* IsStroked */));

                myPathFigure.Segments.Add(
                       new ArcSegment(new Point(0, 100), new System.Windows.Size(4, 4), 0.0, false,
                                         System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                myPathFigure.Segments.Add(
                        new LineSegment(new Point(0, 9), true /* IsStroked */));
                myPathFigure.Segments.Add(
                       new ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0.0, false,
                                         System.Windows.Media.SweepDirection.Clockwise, true /* IsStroked */));
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(myPathFigure);
                BorderPath.Data = myPathGeometry;
            }
        }
    }
}
