/*
 * Draws and edits a polyline whose vertices are held in _linePoints and mirrored into the base
 * class's KeyPoints list, which the editing methods keep the same length and order. Draw strokes
 * each consecutive pair as a segment and can label vertices with their chart Y value, their
 * 1-based index, or both. Contains hit-tests the same segments with a wider pen. Handles are
 * numbered from 1, so handle n is vertex n-1, and HandleCount grows as AddLinePoint appends
 * vertices. Drags, handle moves and ReSetKeyPoints end by bringing KeyPoints back in step with
 * _linePoints.
 */
using Weldalio.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsPathLine : GraphicsBase
    {
        public override int ID { get; } = 61;
        public override string Name { get; } = "折线";
        /// <summary>
        /// Vertices in drawing order, starting with the two constructor points; KeyPoints is
        /// refilled from this list after bulk changes.
        /// </summary>
        private List<Point> _linePoints = new List<Point>();

        private Pen _hitTestPen;
        /// <summary>
        /// Contains reuses this geometry, overwriting its endpoints for each segment it tests.
        /// </summary>
        private LineGeometry _lineGeometry = new LineGeometry();

        public override int HandleCount
        {
            get { return _linePoints.Count; }
        }
        
        public GraphicsPathLine() : this(new Point(), new Point()) { }

        public GraphicsPathLine(Point first, Point second)
        {
            _linePoints.Add(first);
            _linePoints.Add(second);
            _hitTestPen = Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth);
            ReloadKeyPointsList();


            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.IsShowTextMark;
        }
        public override void Draw(DrawingContext drawingContext)
        {
            if (IsOutArea())//整体判断线段 不画的情况（在画图区外）
                return;
            string format = ChartFunction.GetDigit();
            Brush brush = GetBrush();
            Pen pen = GetPen();

            // Each pass draws segment i to i+1 and labels vertex i. The last vertex has no segment
            // of its own, so it is labelled inside the final pass.
            for (int i = 0; i < _linePoints.Count - 1; i++)
            {
                // Two equal consecutive vertices would give a zero-length segment, so the second
                // is shifted one pixel on both axes, e.g. (40,40),(40,40) becomes (40,40),(41,41).
                // The shift is stored in _linePoints, not only drawn.
                if (_linePoints[i] == _linePoints[i + 1])
                {
                    _linePoints[i + 1] = new Point(_linePoints[i + 1].X + 1, _linePoints[i + 1].Y + 1);
                }

                DrawTwoPointLine(drawingContext, pen, _linePoints[i], _linePoints[i + 1]);

                if ((IsShowTextMark == true) || SettingKeyPoints)
                {
                    string mark = string.Empty;

                    // Label text for vertex 1 with a value shown as 12.5: with both flags it is
                    // "#1：12.5", with only the text mark "12.5", and in key-point editing alone
                    // "#1". The value is the chart Y at the vertex's pixel Y, in the chart's digit
                    // format.
                    if (IsShowTextMark == true && SettingKeyPoints)
                    {
                        mark = ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(format);
                        mark = string.Format("#{0}：{1}", i + 1, mark);
                    }
                    else if (IsShowTextMark == true)
                    {
                        mark = ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(format);
                    }
                    else if (SettingKeyPoints)
                    {
                        mark = string.Format("#{0}", i + 1);
                    }

                    FormattedText ft = ChartHelpers.GetFormattedText(mark, brush, Theme.Fonts[FontKeys.Smaller]);


                    // Screen Y grows downward, so a smaller Y on the next vertex means the segment
                    // rises. The label then goes 5 pixels below the vertex, otherwise just above
                    // it, keeping the text off the outgoing segment.
                    if (_linePoints[i + 1].Y < _linePoints[i].Y)
                    {
                        Point ftp2 = new Point(_linePoints[i].X - ft.Width / 2, _linePoints[i].Y + 5);
                        drawingContext.DrawText(ft, ftp2);
                    }
                    else
                    {
                        Point ftp3 = new Point(_linePoints[i].X - ft.Width / 2, _linePoints[i].Y - ft.Height - 5);
                        drawingContext.DrawText(ft, ftp3);
                    }

                    // Only the final segment labels its end vertex, numbered i + 2. Its placement
                    // compares it with the previous vertex, so the text sits on the side away from
                    // the incoming segment.
                    if (i == _linePoints.Count - 2)
                    {
                        string mark1 = string.Empty;

                        if (IsShowTextMark == true && SettingKeyPoints)
                        {
                            mark1 = ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(format);
                            mark1 = string.Format("#{0}：{1}", i + 2, mark1);
                        }
                        else if (IsShowTextMark == true)
                        {
                            mark1 = ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(format);
                        }
                        else if (SettingKeyPoints)
                        {
                            mark1 = string.Format("#{0}", i + 2);
                        }

                        FormattedText ft1 = ChartHelpers.GetFormattedText(mark1, brush, Theme.Fonts[FontKeys.Smaller]);


                        if (_linePoints[i].Y < _linePoints[i + 1].Y)
                        {
                            Point ftp2 = new Point(_linePoints[i + 1].X - ft1.Width / 2, _linePoints[i + 1].Y + 5);
                            drawingContext.DrawText(ft1, ftp2);
                        }
                        else
                        {
                            Point ftp3 = new Point(_linePoints[i + 1].X - ft1.Width / 2, _linePoints[i + 1].Y - ft1.Height - 5);
                            drawingContext.DrawText(ft1, ftp3);
                        }
                    }
                }
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // The count check comes before IsOutArea because Min and Max over an empty sequence
            // throw.
            if (_linePoints.Count > 0)
            {
                if (IsOutArea())//整体判断线段 不画的情况（在画图区外）
                    return false;
                for (int i = 0; i < _linePoints.Count - 1; i++)
                {
                    _lineGeometry.StartPoint = _linePoints[i];
                    _lineGeometry.EndPoint = _linePoints[i + 1];
                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                        return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            List<double> Xarray = new List<double>();
            foreach (Point item in _linePoints)
            {
                Xarray.Add(item.X);
            }
            // CanMove decides from the vertex X positions and deltaX whether the drag may happen.
            // If it refuses, no vertex moves, not even on the Y axis.
            bool isCanMove = CanMove(Xarray, deltaX);
            if (!isCanMove)
                return;
            for (int i = 0; i < _linePoints.Count; i++)
            {
                _linePoints[i] = new Point(_linePoints[i].X + deltaX, _linePoints[i].Y + deltaY);
            }
            ReloadKeyPointsList();
        }
        /// <summary>
        /// handleNumber is 1-based. The shared AnchorPoint instance is updated and returned.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            AnchorPoint.Point = _linePoints[handleNumber - 1];
            return AnchorPoint;
        }
        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber > 0)
            {
                return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// Moves vertex handleNumber - 1 to the point as adjusted by FixMousePoint. If KeyPoints
        /// has a different length from _linePoints, it is rebuilt wholesale; otherwise only the
        /// matching entry changes.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (_linePoints.Count > (handleNumber - 1))
            {
                point = FixMousePoint(point);
                _linePoints[handleNumber - 1] = point;
                if (_linePoints.Count != KeyPoints.Count)
                {
                    ReloadKeyPointsList();
                    return;
                }
                KeyPoints[handleNumber - 1] = point;
            }
        }

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.AddRange(_linePoints);
        }

        /// <summary>
        /// Copies KeyPoints back into _linePoints, overwriting by index and appending any extra
        /// entries, then refills KeyPoints from the result. Surplus vertices in _linePoints are
        /// kept. For a cross-period line they also get their last vertex passed through
        /// FixMousePoint. Returns false and changes nothing when KeyPoints is empty.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count > 0)
            {
                for (int i = 0; i < KeyPoints.Count; i++)
                {
                    if (_linePoints.Count > i)
                        _linePoints[i] = KeyPoints[i];
                    else
                        _linePoints.Add(KeyPoints[i]);
                }

                if (IsCrossPeriodLine && KeyPoints.Count < _linePoints.Count)
                {
                    _linePoints[_linePoints.Count - 1] = FixMousePoint(_linePoints[_linePoints.Count - 1]);
                }

                ReloadKeyPointsList();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// True only when every vertex lies beyond the same edge, e.g. the smallest X is right of
        /// plotArea.Right. A line that crosses the area with its vertices outside on different
        /// sides is still drawn.
        /// </summary>
        private bool IsOutArea()
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_linePoints.Min(x => x.X) > plotArea.Right)
            {
                return true;
            }
            else if (_linePoints.Min(x => x.Y) > plotArea.Bottom)
            {
                return true;
            }
            else if (_linePoints.Max(x => x.X) < plotArea.Left)
            {
                return true;
            }
            else if (_linePoints.Max(x => x.Y) < plotArea.Top)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends to both lists together so they keep the same length.
        /// </summary>
        public void AddLinePoint(Point point)
        {
            _linePoints.Add(point);
            KeyPoints.Add(point);
        }

        /// <summary>
        /// Removes the last entry from both lists. On an empty list RemoveAt(-1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveLastLinePoint()
        {
            _linePoints.RemoveAt(_linePoints.Count - 1);
            KeyPoints.RemoveAt(KeyPoints.Count - 1);
        }

    }
}
