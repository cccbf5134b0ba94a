/*
 * Offers a popup of line-type choices and reshapes its outline around an anchor border. Choosing a
 * list item whose Tag parses as an integer raises LineTypeSelectedEvent with that number.
 * ShowPopup toggles IsOpen, checks the anchor's place on its monitor and writes a new PathGeometry
 * into BorderPath: a rounded 96 by 104 box with a small pointer on the bottom edge when little
 * room remains below, otherwise on the top edge.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// Interaction logic for ThicknessSelectPopup.xaml
    /// </summary>
    public partial class ThicknessSelectPopup : Popup
    {
        public event Action<int> LineTypeSelectedEvent;

        public ThicknessSelectPopup()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem selectedItem = (sender as System.Windows.Controls.ListBox).SelectedItem as ListBoxItem;

            // A deselection, a missing Tag or a non-integer Tag raises nothing.
            if (selectedItem != null && selectedItem.Tag != null && int.TryParse(selectedItem.Tag.ToString(), out int lineType))
            {
                LineTypeSelectedEvent?.Invoke(lineType);
            }
        }

        public void ShowPopup(Border border)
        {
            // The toggle comes first, so the outline is rebuilt on both opening and closing calls.
            IsOpen = !IsOpen;
            //获取当前边框坐标
            System.Windows.Point point = border.PointToScreen(new System.Windows.Point(0.0, 24.0));

            //获取当前边框所在的显示器
            Screen currentScreen = Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));

            //鼠标指向的图标与鼠标位置重叠时，偏移右侧数值
            double _pointX = 102 + HorizontalOffset;
            //防止重叠的偏移值小于0
            double _offset = _pointX - currentScreen.Bounds.X - (currentScreen.Bounds.Width - point.X);
            // With the screen at X 0, width 1920, anchor X 1850 and no HorizontalOffset, the
            // offset is 102 - 0 - 70 = 32; anchor X 1000 gives -818, clamped to 0 so the pointer
            // stays at or right of its base place.
            if (_offset < 0)
            {
                _offset = 0;
            }

            // Room below is the monitor height minus the anchor's distance from the monitor top;
            // height 1080 at Y 0 with the anchor point at Y 1000 leaves 80, under 110, so the
            // downward pointer is built.
            Rectangle rectangle = currentScreen.Bounds;
            //如果当前显示器高度剩余空间不足110，则绘制方向向上
            //屏幕下方绘制边线
            if (rectangle.Height - (point.Y - rectangle.Y) < 110)
            {
                // Both outlines run clockwise from (5,5) with 4-unit corner arcs, the right edge
                // at x 96 and the bottom edge at y 104.
                PathFigure pathFigure = new PathFigure
                {
                    StartPoint = new System.Windows.Point(5, 5)
                };

                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(92, 5), true));

                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(96, 100), true));

                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 104), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                // The bottom edge runs right to left and dips 5 units to a tip at x 20 plus the
                // offset.
                System.Windows.Point[] _points_1 =
                {
                    new System.Windows.Point(25 + _offset, 104),
                    new System.Windows.Point(20 + _offset, 109),
                    new System.Windows.Point(15 + _offset, 104),
                    new System.Windows.Point(5, 104)
                };

                PolyLineSegment polyLineSegment = new PolyLineSegment()
                {
                    Points = new PointCollection(_points_1)
                };

                pathFigure.Segments.Add(polyLineSegment);

                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 100), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                BorderPath.Data = pathGeometry;
                // Returning keeps the top-pointer geometry from replacing this one.
                return;
            }

            //屏幕上方绘制边线
            PathFigure pathFigure1 = new PathFigure
            {
                StartPoint = new System.Windows.Point(5, 5)
            };

            // The notch rises from y 5 to a tip at y 0 and x 25 plus the offset; with offset 32 it
            // spans x 52 to 62.
            System.Windows.Point[] points =
            {
                new System.Windows.Point(20 + _offset, 5),
                new System.Windows.Point(25 + _offset, 0),
                new System.Windows.Point(30 + _offset, 5),
                new System.Windows.Point(92, 5),
            };

            PolyLineSegment polyLineSegment1 = new PolyLineSegment()
            {
                Points = new PointCollection(points)
            };
            pathFigure1.Segments.Add(polyLineSegment1);

            pathFigure1.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

            pathFigure1.Segments.Add(new LineSegment(new System.Windows.Point(96, 100), true));

            pathFigure1.Segments.Add(new ArcSegment(new System.Windows.Point(92, 104), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

            // With the pointer on top, the bottom edge is a plain line.
            pathFigure1.Segments.Add(new LineSegment(new System.Windows.Point(5, 104), true));

            pathFigure1.Segments.Add(new ArcSegment(new System.Windows.Point(0, 100), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

            pathFigure1.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
            pathFigure1.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

            PathGeometry pathGeometry1 = new PathGeometry();
            pathGeometry1.Figures.Add(pathFigure1);
            BorderPath.Data = pathGeometry1;
        }
    }
}
