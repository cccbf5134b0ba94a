/*
 * Draws a four-point polyline of three connected segments, where the user supplies the first two
 * points and the last two are derived from them by a fixed horizontal step and fixed vertical
 * ratios. The four vertices live in private fields and are copied into the inherited KeyPoints
 * list by ReloadKeyPointsList, which each mutator calls after changing a field. ReSetKeyPoints
 * works the other way and reads KeyPoints back into the fields. Draw and Contains both skip the
 * shape when none of the four vertices lies inside the plot area, and dragging handle 2 rebuilds
 * points 3 and 4.
 */
using Weldalio.DrawLineTool.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public class Graphics3LangLine : GraphicsBase
    {
        public override int ID { get; } = 58;

        public override string Name { get; } = "三浪线";

        /// <summary>
        /// Vertices in drawing order; handles 1 to 4 and the four KeyPoints entries map to these
        /// fields in the same order.
        /// </summary>
        private Point _point31;
        private Point _point32;
        private Point _point33;
        private Point _point34;

        /// <summary>
        /// Derives points 3 and 4 from the two given points and publishes all four to KeyPoints. It
        /// then copies brush, opacity, thickness, dash type and text-mark defaults from the
        /// default-property store for this line type.
        /// </summary>
        public Graphics3LangLine(Point pt31, Point pt32)
        {
            SetDefaultPoints(pt31, pt32);
            ReloadKeyPointsList();

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.IsShowTextMark;
        }

        /// <summary>
        /// Starting from two origin points makes every vertex (0,0), because the horizontal offset
        /// and the vertical difference are both zero.
        /// </summary>
        public Graphics3LangLine() : this(new Point(), new Point())
        {
        }

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(_point31);
            KeyPoints.Add(_point32);
            KeyPoints.Add(_point33);
            KeyPoints.Add(_point34);
        }

        /// <summary>
        /// Only counts of 1, 2 and 4 are accepted. Any other count, including 3 or 0, leaves the
        /// fields alone and returns false. One point replaces only the first vertex. Two points
        /// recompute points 3 and 4. Four points are copied straight in, and no reload follows
        /// because KeyPoints already holds them.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                _point31 = KeyPoints[0];
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                SetDefaultPoints(KeyPoints[0], KeyPoints[1]);
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 4)
            {
                _point31 = KeyPoints[0];
                _point32 = KeyPoints[1];
                _point33 = KeyPoints[2];
                _point34 = KeyPoints[3];
                return true;
            }
            return false;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (!InPlotArea(_point31) && !InPlotArea(_point32) && !InPlotArea(_point33) && !InPlotArea(_point34))
            {
                return;
            }

            var digit = ChartFunction.GetDigit();
            // A zero-length first segment is nudged one unit right and down. The change is written
            // to the field itself, so it persists after this call and is not copied into
            // KeyPoints.
            if (_point31 == _point32)
            {
                _point32 = new Point(_point31.X + 1, _point31.Y + 1);
            }

            drawingContext.DrawLine(_normalPen, _point31, _point32);
            drawingContext.DrawLine(_normalPen, _point32, _point33);
            drawingContext.DrawLine(_normalPen, _point33, _point34);
            // Labels appear when the text-mark option is on or while key points are being set. The
            // fourth label passes the last segment reversed, with point 4 first.
            if ((IsShowTextMark.HasValue && IsShowTextMark.Value) || SettingKeyPoints)
            {
                DrawTextMark(drawingContext, 1, _lineBrush, digit, _point31, _point32);
                DrawTextMark(drawingContext, 2, _lineBrush, digit, _point32, _point33);
                DrawTextMark(drawingContext, 3, _lineBrush, digit, _point33, _point34);
                DrawTextMark(drawingContext, 4, _lineBrush, digit, _point34, _point33);
            }
            // GraphicsOwnerVisual resets Shareable to false on every graph before drawing, so the
            // flag is true afterwards only for graphs whose Draw reached this line.
            Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first vertex at the origin counts as not yet placed, so nothing can be hit.
            if (_point31.X == 0 && _point31.Y == 0)
            {
                return false;
            }

            if (!InPlotArea(_point31) && !InPlotArea(_point32) && !InPlotArea(_point33) && !InPlotArea(_point34))
            {
                return false;
            }

            // Tests the three segments in order and returns at the first one close enough to the
            // point.
            if (IsContainsPoint(point, _point31, _point32))
            {
                return true;
            }

            if (IsContainsPoint(point, _point32, _point33))
            {
                return true;
            }

            if (IsContainsPoint(point, _point33, _point34))
            {
                return true;
            }

            return false;
        }

        public override int HandleCount
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Any handle number other than 1, 2 or 3 falls through to point 4. The shared AnchorPoint
        /// instance is updated and returned, so each call overwrites the previous result.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _point31;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _point32;
            }
            else if (handleNumber == 3)
            {
                AnchorPoint.Point = _point33;
            }
            else
            {
                AnchorPoint.Point = _point34;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber >= 1 && handleNumber <= 4)
            {
                return Cursors.SizeNWSE;
            }
            return Util.HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, out _, true);
            if (handleNumber == 1)
            {
                _point31 = point;
            }
            else if (handleNumber == 2)
            {
                _point32 = point;
            }
            else if (handleNumber == 3)
            {
                _point33 = point;
            }
            else
            {
                _point34 = point;
            }

            // Dragging point 2 also regenerates points 3 and 4 from points 1 and 2. Moving handle
            // 1, 3 or 4 changes only that vertex.
            if (handleNumber == 2)
            {
                var isCandle = ChartFunction.IsCandle();

                double left = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 1;
                double right = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right - 1;

                // Example: point 1 at (100,200) and point 2 at (150,100) give an offset of 50.
                // Point 3 is then at (200, 100 - (-100)*0.618 = 161.8), and point 4 is at (250,
                // -100*1.618 + 161.8 = 0).
                double pt3XOffset = _point32.X - _point31.X;

                var pt3X = _point32.X + 1 * pt3XOffset;
                var pt3Y = _point32.Y - (_point32.Y - _point31.Y) * 0.618;

                // Outside candle mode, each derived X is clamped to one unit inside the plot
                // area's left and right edges. In candle mode it may lie outside the area.
                if (!isCandle)
                {
                    if (pt3X < left)
                    {
                        pt3X = left;
                    }

                    if (pt3X > right)
                    {
                        pt3X = right;
                    }
                }

                _point33 = new Point(pt3X, pt3Y);

                // Point 4 steps the same offset from the possibly clamped X of point 3, so
                // clamping point 3 also moves point 4.
                var pt4X = pt3X + 1 * pt3XOffset;

                var pt4Y = (_point32.Y - _point31.Y) * 1.618 + _point33.Y;

                if (!isCandle)
                {
                    if (pt4X < left)
                    {
                        pt4X = left;
                    }

                    if (pt4X > right)
                    {
                        pt4X = right;
                    }
                }

                _point34 = new Point(pt4X, pt4Y);
            }

            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // The line moves only if CanMove accepts the shift for all four X values; otherwise
            // nothing changes.
            if (!CanMove(new List<double> { _point31.X, _point32.X, _point33.X, _point34.X }, deltaX, true))
            {
                return;
            }

            _point31.X += deltaX;
            _point31.Y += deltaY;
            _point32.X += deltaX;
            _point32.Y += deltaY;
            _point33.X += deltaX;
            _point33.Y += deltaY;
            _point34.X += deltaX;
            _point34.Y += deltaY;

            ReloadKeyPointsList();
        }

        /// <summary>
        /// Unlike the handle-drag path, point 4's Y here is measured from point 2 rather than point
        /// 3, and no clamping is done. Example: (100,200) and (150,100) give point 3 at (200,161.8)
        /// and point 4 at (250,-61.8).
        /// </summary>
        private void SetDefaultPoints(Point pt31, Point pt32)
        {
            _point31 = pt31;
            _point32 = pt32;

            double pt3XOffset = pt32.X - pt31.X;

            var pt3X = pt32.X + 1 * pt3XOffset;

            var pt3Y = pt32.Y - (pt32.Y - pt31.Y) * 0.618;
            _point33 = new Point(pt3X, pt3Y);

            var pt4X = pt3X + 1 * pt3XOffset;

            var pt4Y = (pt32.Y - pt31.Y) * 1.618 + pt32.Y;
            _point34 = new Point(pt4X, pt4Y);
        }
    }
}
