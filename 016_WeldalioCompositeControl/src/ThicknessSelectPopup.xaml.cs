/*
 * Popup whose list selection is raised as an int parsed from the chosen ListBoxItem's Tag.
 * ShowPopup toggles the popup and rebuilds its rounded border path around a 96 by 104 box. A small
 * pointer triangle goes on the top edge, or on the bottom edge when fewer than 110 units of screen
 * remain below the anchor. The triangle is shifted right by however far the popup would run past
 * the screen's right edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.CompositeControl;

/// <summary>
/// ThicknessSelectPopup.xaml 的交互逻辑
/// </summary>
public partial class ThicknessSelectPopup : Popup
{
    public event Action<int>? LineTypeSelectedEvent;

    public ThicknessSelectPopup()
    {
        InitializeComponent();
    }

    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if ((sender as ListBox)!.SelectedItem is ListBoxItem selectedItm)
        {
            // Items with no Tag or a non-integer Tag raise nothing.
            if (selectedItm.Tag != null && int.TryParse(selectedItm.Tag.ToString()!, out int type))
            {
                LineTypeSelectedEvent?.Invoke(type);
            }
        }
    }

    public void ShowPopup(Border border)
    {
        // Toggles rather than opens, so a second call closes the popup.
        IsOpen = !IsOpen;

        // The anchor is 24 units below the border's top-left corner, in screen coordinates.
        var clickPoint = border.PointToScreen(new Point(0, 24));

        var screenWhereMouseIs = System.Windows.Forms.Screen.FromPoint(
                                   new System.Drawing.Point((int)clickPoint.X, (int)clickPoint.Y));


        var rightX = 102 + HorizontalOffset;

        // diffX is how far the popup's 102 width overshoots the room to the right of the anchor;
        // e.g. screen X 0, width 1920, anchor X 1850, offset 0: 102 - 0 - 70 = 32, so the triangle
        // moves 32 right; a negative value is clamped to 0 on the next line.
        var diffX = rightX - screenWhereMouseIs.Bounds.X - (screenWhereMouseIs.Bounds.Width - clickPoint.X);


        var leftOffsetOfTriangle = diffX < 0 ? 0 : diffX;


        var bottomY = clickPoint.Y;

        // With fewer than 110 units between the anchor and the screen bottom, the triangle is
        // drawn on the bottom edge, tip pointing down at y 109.
        if (screenWhereMouseIs.Bounds.Height - (bottomY - screenWhereMouseIs.Bounds.Y) < 110)
        {
            var borderRect = new PathFigure();

            borderRect.StartPoint = new Point(5, 5);
            borderRect.Segments.Add(new LineSegment(new Point(92, 5), true));
            borderRect.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
            borderRect.Segments.Add(new LineSegment(new Point(96, 100), true));
            borderRect.Segments.Add(new ArcSegment(new Point(92, 104), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
            var bottomPoint = new[]
            {
                new Point(25+leftOffsetOfTriangle, 104), new Point(20+leftOffsetOfTriangle, 109),new Point(15+leftOffsetOfTriangle, 104),
            };
            borderRect.Segments.Add(new PolyLineSegment { Points = new PointCollection(bottomPoint) });
            borderRect.Segments.Add(new LineSegment(new Point(5, 104), true));
            borderRect.Segments.Add(new ArcSegment(new Point(0, 100), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
            borderRect.Segments.Add(new LineSegment(new Point(0, 9), true));
            borderRect.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(borderRect);
            BorderPath.Data = geo;
        }
        else
        {
            // Otherwise the triangle sits on the top edge with its tip at y 0, and the box lies
            // below it.
            var borderRect = new PathFigure();

            borderRect.StartPoint = new Point(5, 5);
            var topPoint = new[]
            {
                new Point(20+leftOffsetOfTriangle, 5), new Point(25+leftOffsetOfTriangle, 0),new Point(30+leftOffsetOfTriangle, 5),
                new Point(92, 5)
            };

            borderRect.Segments.Add(new PolyLineSegment { Points = new PointCollection(topPoint) });
            borderRect.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
            borderRect.Segments.Add(new LineSegment(new Point(96, 100), true));
            borderRect.Segments.Add(new ArcSegment(new Point(92, 104), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
            borderRect.Segments.Add(new LineSegment(new Point(5, 104), true));
            borderRect.Segments.Add(new ArcSegment(new Point(0, 100), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
            borderRect.Segments.Add(new LineSegment(new Point(0, 9), true));
            borderRect.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(borderRect);
            BorderPath.Data = geo;
        }
    }
}
