/*
 * Positions and shapes the font-size popup. ShowPopup toggles IsOpen, takes the screen under a
 * point 24 units below the popup's origin, and works out how much room is left to the right and
 * below. It then rebuilds BorderPath as a rounded frame 48 wide, running from y 5 to 237, with a
 * small arrow on its top or bottom edge. The arrow moves right by offSetX when the popup nears the
 * screen's right side, and the arrow goes to the bottom edge when fewer than 243 units remain
 * below that point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using OS = Weldalio.Sdk.Misc.OS;

namespace Weldalio.DataVisualization.Component
{
	/// <summary>
	/// FontSizeSelectPopup.xaml 的交互逻辑
	/// </summary>
	public partial class FontSizeSelectPopup : Popup
	{
        /// <summary>
        /// Read once in the constructor. ShowPopup divides the pixel values from PointToScreen and
        /// Screen by it to get device-independent units.
        /// </summary>
        private double _dpiScale = 1;
        public FontSizeSelectPopup()
		{
			InitializeComponent();
            _dpiScale = OS.dpi_scale;
        }

        public void ShowPopup()
        {
            // Toggles, so every second call closes the popup. The outline is still rebuilt on each
            // call, whether opening or closing.
            IsOpen = !IsOpen;

            var mPoint = this.PointToScreen(new Point(0, 24));
            // Screen.FromPoint takes integer pixel coordinates, so the monitor is chosen before
            // the point is divided by the DPI scale.
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)mPoint.X, (int)mPoint.Y));
            mPoint = new Point(mPoint.X / _dpiScale, mPoint.Y / _dpiScale);

            double OutSideWidth = screen.Bounds.Width / _dpiScale;
            double OutSideHeight = screen.Bounds.Height / _dpiScale;

            double screenX = 50 + HorizontalOffset;
            // For example, with a 1920-wide screen at X 0, scale 1 and HorizontalOffset 0, a point
            // at X 1900 gives 50 - 0 - 20 = 30, shifting the arrow 30 units right. A point at X
            // 1000 gives 50 - 920, which is clamped to 0.
            double offSetX = screenX - screen.Bounds.X / _dpiScale - (OutSideWidth - mPoint.X);
            if (offSetX < 0) offSetX = 0;//防止越界

            double screenY = mPoint.Y;

            {
                // This is the room left between the point and the screen's bottom. For example, on
                // a 1080-high screen at Y 0 with the point at 900, 1080 - 900 = 180, which is
                // below 243, so the arrow goes on the bottom edge.
                if (OutSideHeight - (screenY - screen.Bounds.Y / _dpiScale) < 243)
                {
                    #region 箭头向下弹出
                    //箭头向下弹出
                    PathFigure myPathFigure1 = new PathFigure();
                    myPathFigure1.StartPoint = new Point(5, 5);


                    myPathFigure1.Segments.Add(new LineSegment(new Point(44, 5), true));
                    myPathFigure1.Segments.Add(new ArcSegment(new Point(48, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                    myPathFigure1.Segments.Add(new LineSegment(new Point(48, 233), true));
                    myPathFigure1.Segments.Add(new ArcSegment(new Point(44, 237), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                    // The bottom-edge arrow runs from 30 + offSetX back to 20 + offSetX, with its
                    // tip 5 units below the frame at 25 + offSetX, 242. The bottom edge then
                    // continues to x 5.
                    Point[] Points1 = { new Point(30 + offSetX, 237), new Point(25 + offSetX, 242), new Point(20 + offSetX, 237), new Point(5, 237) };
                    PolyLineSegment s1 = new PolyLineSegment();
                    s1.Points = new PointCollection(Points1);

                    myPathFigure1.Segments.Add(s1);

                    myPathFigure1.Segments.Add(new ArcSegment(new Point(0, 233), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                    myPathFigure1.Segments.Add(new LineSegment(new Point(0, 9), true));
                    myPathFigure1.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                    PathGeometry myPathGeometry1 = new PathGeometry();
                    myPathGeometry1.Figures.Add(myPathFigure1);

                    BorderPath.Data = myPathGeometry1;
                    #endregion
                }
                else
                {
                    #region 箭头向上弹出
                    //箭头向上弹出
                    PathFigure myPathFigure = new PathFigure();

                    myPathFigure.StartPoint = new Point(5, 5);
                    // The top-edge arrow spans 20 + offSetX to 30 + offSetX, with its tip at y 0,
                    // and the top edge then continues to x 44.
                    Point[] Points = { new Point(20 + offSetX, 5), new Point(25 + offSetX, 0), new Point(30 + offSetX, 5), new Point(44, 5) };
                    PolyLineSegment s = new PolyLineSegment();
                    s.Points = new PointCollection(Points);

                    myPathFigure.Segments.Add(s);

                    myPathFigure.Segments.Add(new ArcSegment(new Point(48, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                    myPathFigure.Segments.Add(new LineSegment(new Point(48, 233), true));
                    myPathFigure.Segments.Add(new ArcSegment(new Point(44, 237), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                    myPathFigure.Segments.Add(new LineSegment(new Point(5, 237), true));
                    myPathFigure.Segments.Add(new ArcSegment(new Point(0, 233), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                    myPathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                    myPathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                    PathGeometry myPathGeometry = new PathGeometry();
                    myPathGeometry.Figures.Add(myPathFigure);

                    // Replaces any earlier outline, so the shape always reflects the room found in
                    // this call.
                    BorderPath.Data = myPathGeometry;
                    #endregion
                }
            }
        }
    }
}
