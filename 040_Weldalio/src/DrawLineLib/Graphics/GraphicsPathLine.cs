/*
 * Represents a chart polyline as an ordered list of screen points, mirrored into the inherited
 * KeyPoints list. Draw strokes each pair of neighbouring points as a segment. Depending on
 * IsShowTextMark and SettingKeyPoints, it labels each vertex with its Y value converted through
 * ChartFunction, its 1-based index, or both. Contains hit-tests the segments one at a time with a
 * reused LineGeometry and a gray pen built in the constructor. Drags, handle moves, AddLinePoint
 * and RemoveLastLinePoint edit _linePoints and update KeyPoints so both lists keep the same count
 * and order, while ReSetKeyPoints copies the other way.
 */
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsPathLine : GraphicsBase
    {
        /// <summary>
        /// The vertex list in screen coordinates. Handle numbers are 1-based indexes into it, so
        /// handle 1 is _linePoints[0]. The constructor always puts two points in it.
        /// </summary>
        private List<Point> _linePoints = new List<Point>();
        /// <summary>
        /// Scratch geometry reused by Contains: its StartPoint and EndPoint are rewritten for each
        /// segment instead of allocating a new geometry per test.
        /// </summary>
        private LineGeometry _lineGeometry = new LineGeometry();
        /// <summary>
        /// In this class only Contains uses this pen. Its LineHitTestWidth decides how near the
        /// pointer must be to a segment, independent of the visible LineThickness.
        /// </summary>
        private Pen _hitTestPen;
        public override int ID { get; } = 61;
        public override string Name { get; } = "折线";
        /// <summary>
        /// 线型画线点个数。
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // One handle per vertex, so handles run from 1 to Count and their number grows as
                // AddLinePoint appends points.
                return this._linePoints.Count;
            }
        }

        /// <summary>
        /// Both default points are (0,0). Draw nudges the second one apart on its first pass, so
        /// the segment has length.
        /// </summary>
        public GraphicsPathLine() : this(new Point(), new Point())
        {
        }
        public GraphicsPathLine(Point first, Point second)
        {
            this._linePoints.Add(first);
            this._linePoints.Add(second);

            this._hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);

            // Fills KeyPoints from the two initial points so that both lists start with the same
            // count.
            this.ReloadKeyPointsList();

            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Returns before anything is drawn when the bounding box of all vertices lies wholly
            // outside the plot area. This also skips base.Draw and the Shareable flag.
            if (IsOutArea())
            {
                return;
            }

            string digit = ChartFunction.GetDigit();
            var brush = GetBrush();
            var pen = GetPen();

            // For n vertices this draws n - 1 segments, with i running from 0 to n - 2.
            for (int i = 0; i < _linePoints.Count - 1; i++)
            {
                // A zero-length segment is nudged one pixel down-right so it still renders and can
                // be hit. This writes into _linePoints, so KeyPoints is reloaded to match.
                if (_linePoints[i] == _linePoints[i + 1])
                {
                    _linePoints[i + 1] = new Point(_linePoints[i + 1].X + 1, _linePoints[i + 1].Y + 1);
                    this.ReloadKeyPointsList();
                }

                this.DrawTwoPointLine(drawingContext, pen, _linePoints[i], _linePoints[i + 1]);

                // && binds tighter than ||, so labels are drawn when text marks are on or when key
                // points are being set. The branches below pick value only, index only, or both.
                if (IsShowTextMark != null && (bool)IsShowTextMark || SettingKeyPoints)
                {
                    string sTemp = string.Empty;
                    if (IsShowTextMark != null && (bool)IsShowTextMark && SettingKeyPoints)
                    {
                        // Combined form: for i = 2 and a Y value of 12.5, the label reads #3, a
                        // full-width colon, then 12.5 formatted with digit.
                        sTemp = ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(digit);
                        sTemp = string.Format("#{0}：{1}", i + 1, sTemp);
                    }
                    else
                    {
                        if (IsShowTextMark != null && (bool)IsShowTextMark)
                        {
                            sTemp = ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(digit);
                        }
                        else if (SettingKeyPoints)
                        {
                            sTemp = string.Format("#{0}", i + 1);
                        }
                    }

                    FormattedText formattedText3 = HelperFunctions.GetFormattedText(sTemp, brush, Theme.Fonts[FontKeys.Smaller]);
                    // The label goes below the vertex when the next point is higher on screen
                    // (smaller Y), and above it otherwise. This keeps the text on the side away
                    // from the outgoing segment.
                    if (_linePoints[i + 1].Y < _linePoints[i].Y)
                    {
                        Point bounds = new Point(_linePoints[i].X - (formattedText3.Width / 2), _linePoints[i].Y + 5);
                        drawingContext.DrawText(formattedText3, bounds);
                    }
                    else
                    {
                        Point bounds = new Point(_linePoints[i].X - (formattedText3.Width / 2), _linePoints[i].Y - formattedText3.Height - 5);
                        drawingContext.DrawText(formattedText3, bounds);
                    }

                    // The last vertex has no outgoing segment, so the final pass (i = Count - 2)
                    // also labels the end vertex with index i + 2. With three points, the pass at
                    // i = 1 labels #2 and then #3.
                    if (i == _linePoints.Count - 2)
                    {
                        sTemp = string.Empty;
                        if (IsShowTextMark != null && (bool)IsShowTextMark && SettingKeyPoints)
                        {
                            sTemp = ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(digit);
                            sTemp = string.Format("#{0}：{1}", i + 2, sTemp);
                        }
                        else
                        {
                            if (IsShowTextMark != null && (bool)IsShowTextMark)
                            {
                                sTemp = ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(digit);
                            }
                            else if (SettingKeyPoints)
                            {
                                sTemp = string.Format("#{0}", i + 2);
                            }
                        }

                        FormattedText text = HelperFunctions.GetFormattedText(sTemp, brush, Theme.Fonts[FontKeys.Smaller]);

                        // The end label goes below the vertex when the incoming segment runs
                        // downward on screen, and above it otherwise. This mirrors the rule for
                        // the start label.
                        if (_linePoints[i].Y < _linePoints[i + 1].Y)
                        {
                            Point bounds = new Point(_linePoints[i + 1].X - (text.Width / 2), _linePoints[i + 1].Y + 5);
                            drawingContext.DrawText(text, bounds);
                        }
                        else
                        {
                            Point bounds = new Point(_linePoints[i + 1].X - (text.Width / 2), _linePoints[i + 1].Y - text.Height - 5);
                            drawingContext.DrawText(text, bounds);
                        }
                    }
                }
            }

            Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // An empty list returns false before IsOutArea runs. Enumerable.Min and Max throw
            // InvalidOperationException on an empty sequence.
            if (_linePoints.Count > 0)
            {
                if (IsOutArea())
                {
                    return false;
                }

                // Segments are tested in order, and the first hit returns true.
                for (int i = 0; i < _linePoints.Count - 1; i++)
                {
                    _lineGeometry.StartPoint = _linePoints[i];
                    _lineGeometry.EndPoint = _linePoints[i + 1];
                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 拖动画线
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Only the X coordinates go to CanMove. If it rejects the horizontal shift, the whole
            // drag is dropped, including the vertical part.
            List<double> xList = new List<double>();
            foreach (var item in _linePoints)
            {
                xList.Add(item.X);
            }
            if (!CanMove(xList, deltaX, true))
                return;

            for (int i = 0; i < _linePoints.Count; i++)
            {
                // Every vertex moves by the same delta, so the shape is kept, and KeyPoints is
                // then rebuilt to match.
                _linePoints[i] = new Point(_linePoints[i].X + deltaX, _linePoints[i].Y + deltaY);
            }

            this.ReloadKeyPointsList();
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // handleNumber is 1-based. A value of 0 or one above Count makes the list indexer
            // throw ArgumentOutOfRangeException.
            AnchorPoint.Point = _linePoints[handleNumber - 1];
            return AnchorPoint;
        }
        /// <summary>
        /// 根据鼠标指针的值获得一个鼠标指针。 
        /// </summary>
        /// <param name="handleNumber">
        /// handleNumber&gt;0修改画线的鼠标
        /// handleNumber&lt;=0整体画线的鼠标
        /// </param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Non-positive handle numbers mean the whole line is being dragged, so they get the
            // default cursor.
            if (handleNumber <= 0)
            {
                return HelperFunctions.DefaultCursor;
            }
            return Cursors.SizeNWSE;
        }

        /// <summary>
        /// 类似设置KeyPoints
        ///     若size没变，只改值
        ///     若size变大，加个新值
        ///     此外添加新画线点只能用add
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle numbers past the last vertex are ignored. New vertices can only come from
            // AddLinePoint.
            if (_linePoints.Count > handleNumber - 1)
            {
                // The point passes through FixMousePoint before it is stored, so both lists hold
                // the adjusted value.
                point = FixMousePoint(point, true);
                _linePoints[handleNumber - 1] = point;

                // When the counts differ, a single-element write could land on the wrong index or
                // throw, so KeyPoints is rebuilt in full. Otherwise updating the one entry is
                // enough.
                if (_linePoints.Count != KeyPoints.Count)
                {
                    this.ReloadKeyPointsList();
                }
                else
                {
                    KeyPoints[handleNumber - 1] = point;
                }
            }
        }

        /// <summary>
        /// 重新装载KeyPoints，在DragLink或拖动画线后执行一次。
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            // Point is a struct, so KeyPoints gets value copies. Later edits to either list do not
            // show in the other until it is synced again.
            KeyPoints.AddRange(_linePoints);
        }

        /// <summary>
        /// 通过KeyPoints显示画线
        /// </summary>
        /// <returns></returns>
        public override bool ReSetKeyPoints()
        {
            // An empty KeyPoints returns false and leaves the vertices untouched.
            if (this.KeyPoints.Count > 0)
            {
                // Existing vertices are overwritten and extra key points are appended, but
                // _linePoints never shrinks here. With 4 vertices and 3 key points, the first
                // three are replaced and the fourth is kept.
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
                // That leftover-trailing-vertex case is adjusted by FixMousePoint for cross-period
                // lines, and the reload then makes KeyPoints hold all vertices again.
                if (this.IsCrossPeriodLine && this.KeyPoints.Count < this._linePoints.Count)
                {
                    this._linePoints[_linePoints.Count - 1] = FixMousePoint(this._linePoints[_linePoints.Count - 1], true);
                }
                this.ReloadKeyPointsList();
                return true;
            }
            return false;

        }

        private bool IsOutArea()
        {
            // 无数据或者画线数据不在Canvas范围内
            var plotArea = ChartFunction.GetPlotArea();
            // True only when the bounding box lies entirely right of, below, left of or above the
            // plot area. Any overlap, even a partial one, counts as inside.
            if (_linePoints.Min(x => x.X) > (plotArea.Right)
                || _linePoints.Min(x => x.Y) > (plotArea.Bottom)
                || _linePoints.Max(x => x.X) < (plotArea.Left)
                || _linePoints.Max(x => x.Y) < plotArea.Top)
            {
                return true;
            }
            return false;
        }

        public void AddLinePoint(Point point)
        {
            // Appending to both lists together keeps their indexes aligned.
            _linePoints.Add(point);
            KeyPoints.Add(point);
        }

        public void RemoveLastLinePoint()
        {
            // Throws ArgumentOutOfRangeException when the lists are empty.
            _linePoints.RemoveAt(_linePoints.Count - 1);
            KeyPoints.RemoveAt(KeyPoints.Count - 1);
        }
    }
}
