/*
 * Draws a user-placed polyline on the chart and keeps it editable. The vertices live in
 * _linePoints, which is mirrored into the base class's KeyPoints list. ReloadKeyPointsList copies
 * the vertices out and ReSetKeyPoints copies key points back in. AddLinePoint and
 * RemoveLastLinePoint change both lists together, so their counts stay equal. Draw and Contains
 * both skip the shape when IsOutArea finds every vertex past one edge of the plot area; otherwise
 * Draw strokes each segment and labels the vertices, and Contains hit-tests each segment with a
 * wider pen. Handles are numbered from 1, one per vertex.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    public class GraphicsPathLine : GraphicsBase
    {
        /// <summary>
        /// Vertices in drawing order; the constructor seeds two of them, and handle n edits index n
        /// - 1.
        /// </summary>
        private List<Point> _linePoints = new List<Point>();
        /// <summary>
        /// Reused by Contains for every segment, so hit testing does not allocate a geometry on
        /// each call.
        /// </summary>
        private LineGeometry _lineGeometry = new LineGeometry();
        /// <summary>
        /// Stroke of width LineHitTestWidth used only for hit testing, so the clickable band can be
        /// wider than the drawn line.
        /// </summary>
        private Pen? _hitTestPen;

        public override int ID => 61;

        public override string Name { get; } = "折线";

        /// <summary>
        /// One handle per vertex, so the count grows as AddLinePoint appends points.
        /// </summary>
        public override int HandleCount { get { return _linePoints.Count; } }

        /// <summary>
        /// Both starting vertices are the default point (0,0).
        /// </summary>
        public GraphicsPathLine()
            : this(default, default)
        {
        }

        public GraphicsPathLine(Point first, Point second)
        {
            _linePoints.Add(first);
            _linePoints.Add(second);
            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
            // KeyPoints is filled here so that MoveHandleTo can write into it by index from the
            // start.
            ReloadKeyPointsList();
            // Style starts from the shared path line defaults.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn when every vertex lies beyond the same edge of the plot area.
            if (IsOutArea()) return;


            string format = ChartFunction.GetDigit();
            Brush brush = GetBrush();
            Pen lineColor = GetPen();

            for (int i = 0; i < _linePoints.Count - 1; i++)
            {
                // Two identical consecutive vertices would give a zero-length segment. The second
                // one is nudged by one pixel on each axis, for example (50,80),(50,80) becomes
                // (50,80),(51,81), and KeyPoints is rebuilt to match the changed list.
                if (_linePoints[i] == _linePoints[i + 1])
                {
                    _linePoints[i + 1] = new Point(_linePoints[i + 1].X + 1, _linePoints[i + 1].Y + 1);
                    ReloadKeyPointsList();
                }

                DrawTwoPointLine(drawingContext, lineColor, _linePoints[i], _linePoints[i + 1]);

                // Vertex labels appear when price marks are on, when key points are being set, or
                // both. For a first vertex at a price shown as 12.50, the three branches give
                // "#1：12.50", "12.50" or "#1".
                if (IsShowTextMark is true || SettingKeyPoints)
                {
                    string priceText = string.Empty;

                    if (IsShowTextMark is true && SettingKeyPoints)
                    {
                        // The price is read back from the vertex's screen Y, so it follows the
                        // current axis scale.
                        var price = ChartFunction.GetYValueByMouseY(_linePoints[i].Y);
                        priceText = price.ToString(format);
                        priceText = string.Format("#{0}：{1}", i + 1, priceText);
                    }
                    else if (IsShowTextMark is true)
                    {
                        var price = ChartFunction.GetYValueByMouseY(_linePoints[i].Y);
                        priceText = price.ToString(format);
                    }
                    else if (SettingKeyPoints)
                    {
                        priceText = string.Format("#{0}", i + 1);
                    }

                    var fornmattedText = ChartHelpers.GetFormattedText(priceText, brush, Theme.Fonts[FontKeys.Smaller]);
                    // Screen Y grows downward. When the next vertex is higher, the label goes 5 px
                    // below this vertex; otherwise it goes 5 px above, keeping it off the outgoing
                    // segment. The label is centred on the vertex's X.
                    if (_linePoints[i + 1].Y < _linePoints[i].Y)
                    {
                        Point newPoint = new Point(_linePoints[i].X - (fornmattedText.Width / 2), _linePoints[i].Y + 5);
                        drawingContext.DrawText(fornmattedText, newPoint);
                    }
                    else
                    {
                        Point newPoint = new Point(_linePoints[i].X - (fornmattedText.Width / 2), _linePoints[i].Y - fornmattedText.Height - 5);
                        drawingContext.DrawText(fornmattedText, newPoint);
                    }

                    // The loop only labels the start of each segment, so on the last segment the
                    // final vertex gets its own label, numbered i + 2.
                    if (i == _linePoints.Count - 2)
                    {
                        string endString = string.Empty;

                        if (IsShowTextMark is true && SettingKeyPoints)
                        {
                            var price = ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y);
                            endString = price.ToString(format);
                            endString = string.Format("#{0}：{1}", i + 2, endString);
                        }
                        else if (IsShowTextMark is true)
                        {
                            var price = ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y);
                            endString = price.ToString(format);
                        }
                        else if (SettingKeyPoints)
                        {
                            endString = string.Format("#{0}", i + 2);
                        }

                        var FornmattedText = ChartHelpers.GetFormattedText(endString, brush, Theme.Fonts[FontKeys.Smaller]);
                        // Placement mirrors the start label: when the final vertex is lower than
                        // the one before it, its label goes below, away from the incoming segment.
                        if (_linePoints[i].Y < _linePoints[i + 1].Y)
                        {
                            Point newPoint = new Point(_linePoints[i + 1].X - (FornmattedText.Width / 2), _linePoints[i + 1].Y + 5);
                            drawingContext.DrawText(FornmattedText, newPoint);
                        }
                        else
                        {
                            Point newPoint = new Point(_linePoints[i + 1].X - (FornmattedText.Width / 2), _linePoints[i + 1].Y - FornmattedText.Height - 5);
                            drawingContext.DrawText(FornmattedText, newPoint);
                        }
                    }
                }
            }

            // Shareable is set on every draw that passes the area check.
            this.Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            if (_linePoints.Count > 0)
            {
                if (IsOutArea())
                {
                    return false;
                }

                // With a single vertex there is no segment, so the loop finds no hit.
                for (int i = 0; i < _linePoints.Count - 1; i++)
                {
                    this._lineGeometry.StartPoint = this._linePoints[i];
                    this._lineGeometry.EndPoint = this._linePoints[i + 1];
                    // A hit is any point inside the hit pen's stroke around a segment; the first
                    // such segment ends the search.
                    if (this._lineGeometry.StrokeContains(_hitTestPen, point))
                    {
                        return true;
                    }
                }
                return false;
            }

            return false;
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // All X positions are passed to CanMove, which can veto the drag; when it does, no
            // vertex moves.
            List<double> xs = new List<double>();
            foreach (var p in _linePoints)
            {
                xs.Add(p.X);
            }

            if (!CanMove(xs, deltaX))
            {
                return;
            }

            // Every vertex moves by the same delta, so the shape is kept.
            for (int i = 0; i < _linePoints.Count; i++)
            {
                _linePoints[i] = new Point(_linePoints[i].X + deltaX, _linePoints[i].Y + deltaY);
            }

            ReloadKeyPointsList();
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handle numbers start at 1.
            AnchorPoint.Point = this._linePoints[handleNumber - 1];
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Any positive handle gets the diagonal resize cursor; 0 or less gets the default
            // cursor.
            if (handleNumber > 0)
            {
                return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Acts only when handleNumber - 1 is below the vertex count.
            if (_linePoints.Count > handleNumber - 1)
            {
                // The point is passed through FixMousePoint before it is stored.
                point = FixMousePoint(point, true);
                _linePoints[handleNumber - 1] = point;

                // KeyPoints is rebuilt when its count has drifted from the vertex list; otherwise
                // only the matching entry is updated.
                if (_linePoints.Count != KeyPoints.Count)
                {
                    ReloadKeyPointsList();
                }
                else
                {
                    KeyPoints[handleNumber - 1] = point;
                }
            }
        }

        public override void ReloadKeyPointsList()
        {
            // KeyPoints is replaced as a whole, so its order and count match _linePoints.
            KeyPoints.Clear();
            KeyPoints.AddRange(_linePoints);
        }

        public override bool ReSetKeyPoints()
        {
            // An empty KeyPoints list leaves the vertices untouched and returns false.
            if (KeyPoints.Count > 0)
            {
                // Key points overwrite vertices by index, and any extra key points are appended as
                // new vertices. Vertices beyond the key point count are kept.
                for (int i = 0; i < KeyPoints.Count; i++)
                {
                    if (_linePoints.Count > i)
                    {
                        _linePoints[i] = KeyPoints[i];
                    }
                    else
                    {
                        _linePoints.Add(KeyPoints[i]);
                    }
                }

                // Only when vertices were kept beyond the key points and this is a cross-period
                // line is the last vertex passed through FixMousePoint.
                if (IsCrossPeriodLine && KeyPoints.Count < _linePoints.Count)
                {
                    _linePoints[_linePoints.Count - 1] = FixMousePoint(_linePoints[_linePoints.Count - 1], true);
                }

                // Rebuilding afterwards makes KeyPoints hold every vertex, including any kept
                // extras.
                ReloadKeyPointsList();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 画线点都出边界时不画线
        /// </summary>
        /// <returns></returns>
        private bool IsOutArea()
        {
            // Each test compares the nearest vertex with one edge. For example, if the plot area's
            // Right is 800, vertices at X 810 and 900 give a minimum of 810, so the line counts as
            // out.
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();
            if (_linePoints.Min(x => x.X) > plotArea.Right)
            {
                return true;
            }
            if (_linePoints.Min(x => x.Y) > plotArea.Bottom)
            {
                return true;
            }
            if (_linePoints.Max(x => x.X) < plotArea.Left)
            {
                return true;
            }
            if (_linePoints.Max(x => x.Y) < plotArea.Top)
            {
                return true;
            }
            return false;
        }

        public void AddLinePoint(Point point) 
        {
            // Both lists grow together, so MoveHandleTo can keep updating KeyPoints by index.
            this._linePoints.Add(point);
            this.KeyPoints.Add(point);
        }

        public void RemoveLastLinePoint()
        {
            // Removes the last vertex from both lists, keeping them the same length.
            this._linePoints.RemoveAt(this._linePoints.Count - 1);
            this.KeyPoints.RemoveAt(this.KeyPoints.Count - 1);
        }
    }//GraphicsPathLine
}
