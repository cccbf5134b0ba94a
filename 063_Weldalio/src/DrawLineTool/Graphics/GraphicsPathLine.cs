/*
 * Draws a polyline with any number of vertices. The vertices are kept in the class's own point
 * list, and KeyPoints is a mirror of it. It starts with two points, and AddLinePoint and
 * RemoveLastLinePoint add or remove the last vertex in both lists at once. Drawing and hit testing
 * walk consecutive pairs of points. ReSetKeyPoints copies restored key points back into the vertex
 * list, and ReloadKeyPointsList copies them the other way.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 折线
    /// </summary>
    /// <remarks>默认两个点</remarks>
    public class GraphicsPathLine : GraphicsBase
    {
        /// <summary>
        /// 关键点数量
        /// </summary>
        public override int HandleCount => _linePoints.Count;

        #region ============ 构造函数 ============
        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsPathLine() : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// 折线列表
        /// </summary>
        List<Point> _linePoints = new List<Point>();

        /// <summary>
        /// ID
        /// </summary>
        public override int ID { get; } = 61;

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name { get; } = "折线";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        public GraphicsPathLine(Point first, Point second)
        {
            // The two starting vertices are mirrored into KeyPoints before the pen defaults are
            // applied.
            _linePoints.Add(first);
            _linePoints.Add(second);

            ReloadKeyPointsList();

            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.IsShowTextMark;
        }
        #endregion

        #region ============ 公共方法 ============

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // A polyline lying wholly beyond any one plot edge is not drawn and is not marked
            // Shareable.
            if (IsOutArea())
            {
                return;
            }
            //获取y轴小数点位数
            var digit = ChartFunction.GetDigit();
            for (int i = 0; i < _linePoints.Count - 1; i++)
            {
                // A segment whose two ends are the same point has its second end nudged by (+1,+1)
                // in the stored list. Every segment therefore has a nonzero length.
                if (_linePoints[i] == _linePoints[i + 1])
                {
                    _linePoints[i + 1] = new Point(_linePoints[i + 1].X + 1, _linePoints[i + 1].Y + 1);
                }
                DrawTwoPointLine(drawingContext, _normalPen, _linePoints[i], _linePoints[i + 1]);

                // The label shows the index, the value, or both, depending on whether value marks
                // are on and whether key points are being set.
                if (IsShowTextMark == true || SettingKeyPoints)//显示数值或设置关键点时标注节点
                {
                    var MarkContent = string.Empty;

                    if (IsShowTextMark == true && SettingKeyPoints) //显示序号和数值
                    {
                        MarkContent = $"#{i + 1}：{ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(digit)}";
                    }
                    else if (IsShowTextMark == true) //只显示数值
                    {
                        MarkContent = $"{ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(digit)}";
                    }
                    else if (SettingKeyPoints) //只显示序号
                    {
                        MarkContent = $"#{i + 1}";
                    }

                    var ft = DrawlineUtil.GetFormattedText(MarkContent, _lineBrush, Theme.Fonts[FontKeys.Smaller]);
                    // The label is centred on the vertex horizontally. It goes 5 px below the
                    // vertex when the next vertex is higher on screen, and above it otherwise, so
                    // it stays off the outgoing segment.
                    if (_linePoints[i + 1].Y < _linePoints[i].Y)
                    {
                        var p = new Point(_linePoints[i].X - ft.Width / 2, _linePoints[i].Y + 5);
                        drawingContext.DrawText(ft, p);
                    }
                    else
                    {
                        var p = new Point(_linePoints[i].X - ft.Width / 2, _linePoints[i].Y - ft.Height - 5);
                        drawingContext.DrawText(ft, p);
                    }

                    //当画线线段到了最后一条
                    if (i == _linePoints.Count - 2)
                    {
                        var MarkContent2 = string.Empty;

                        if (IsShowTextMark == true && SettingKeyPoints) //显示序号和数值
                        {
                            MarkContent2 = $"#{i + 2}：{ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(digit)}";
                        }
                        else if (IsShowTextMark == true) //只显示数值
                        {
                            MarkContent2 = $"{ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(digit)}";
                        }
                        else if (SettingKeyPoints) //只显示序号
                        {
                            MarkContent2 = $"#{i + 2}";
                        }


                        var ft1 = DrawlineUtil.GetFormattedText(MarkContent2, _lineBrush, Theme.Fonts[FontKeys.Smaller]);
                        // The label goes below the last vertex when it is lower than the previous
                        // vertex on screen, and above it otherwise.
                        if (_linePoints[i].Y < _linePoints[i + 1].Y)
                        {
                            var p1 = new Point(_linePoints[i + 1].X - ft1.Width / 2, _linePoints[i + 1].Y + 5);
                            drawingContext.DrawText(ft1, p1);
                        }
                        else
                        {
                            var p1 = new Point(_linePoints[i + 1].X - ft1.Width / 2, _linePoints[i + 1].Y - ft1.Height - 5);
                            drawingContext.DrawText(ft1, p1);
                        }
                    }
                }
            }
            Shareable = true;
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 点击区域碰撞检测
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // It reports a hit if the point lies on any segment between consecutive vertices.
            if (_linePoints.Count > 0)
            {
                if (IsOutArea())
                {
                    return false;
                }
                for (int i = 0; i < _linePoints.Count - 1; i++)
                {
                    if (IsContainsPoint(point, _linePoints[i], _linePoints[i + 1]))
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// 平移整条线
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Every vertex's x is passed to CanMove; if the move is refused, no vertex moves.
            var xes = new List<double>();
            foreach (var point in _linePoints)
            {
                xes.Add(point.X);
            }
            if (!CanMove(xes, deltaX, true))
            {
                return;
            }

            for (int i = 0; i < _linePoints.Count; i++)
            {
                _linePoints[i] = new Point(_linePoints[i].X + deltaX, _linePoints[i].Y + deltaY);
            }

            ReloadKeyPointsList();
        }

        /// <summary>
        /// 获取锚点
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handle numbers are 1-based, so handle 1 is the first vertex.
            AnchorPoint.Point = _linePoints[handleNumber - 1];
            return AnchorPoint;
        }

        /// <summary>
        /// 锚点光标
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Any positive handle number gets the resize cursor.
            if (handleNumber > 0)
            {
                return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// 移动手柄
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle numbers past the last vertex are ignored. The point is first adjusted by
            // FixMousePoint before it is stored.
            if (_linePoints.Count > handleNumber - 1)
            {
                point = FixMousePoint(point, out _, true);
                _linePoints[handleNumber - 1] = point;
                // If KeyPoints has fallen out of step with the vertex list, it is rebuilt in full;
                // otherwise only the matching entry is updated.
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

        /// <summary>
        /// 重设关键点
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.AddRange(_linePoints);
        }

        /// <summary>
        /// 重设关键点
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // Restored key points overwrite vertices by index, and the vertex list grows when
            // there are more key points than vertices.
            if (KeyPoints.Count > 0)
            {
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

                // When the vertex list has more points than were restored, and the line is a
                // cross-period line, the last vertex is passed through FixMousePoint.
                if (IsCrossPeriodLine && KeyPoints.Count < _linePoints.Count)
                {
                    _linePoints[_linePoints.Count - 1] = FixMousePoint(_linePoints[_linePoints.Count - 1], out _, true);
                }

                // KeyPoints is then rebuilt from the vertex list, so both lists end up equal,
                // including any extra vertices.
                ReloadKeyPointsList();
                return true;
            }
            return false;
        }
        #endregion

        #region ============ 私有方法 ============

        /// <summary>
        /// 线段是否出区域
        /// </summary>
        /// <returns></returns>
        private bool IsOutArea()
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Each check asks whether every vertex lies beyond one plot edge; for example, the
            // smallest x being past the right edge means all vertices are to the right.
            var minX = _linePoints.Min(x => x.X);
            //比绘图区的右边界还大，说明所有点都超出右边界
            if (minX > plotArea.Right)
            {
                return true;
            }

            //比绘图区的下边界还大，说明所有点都超出下边界
            var minY = _linePoints.Min(x => x.Y);
            if (minY > plotArea.Bottom)
            {
                return true;
            }

            //获取x坐标列表中的最大点
            var maxX = _linePoints.Max(x => x.X);
            //比绘图区的左边界还小，说明所有点都超出左边界
            if (maxX < plotArea.Left)
            {
                return true;
            }

            var maxY = _linePoints.Max(x => x.Y);
            //比绘图区的上边界还小，说明所有点都超出上边界
            if (maxY < plotArea.Top)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 添加折线节点
        /// </summary>
        /// <param name="point"></param>
        public void AddLinePoint(Point point)
        {
            // Both lists grow together, so a vertex's index in each list stays the same.
            _linePoints.Add(point);
            KeyPoints.Add(point);
        }

        /// <summary>
        /// 删除折线节点
        /// </summary>
        public void RemoveLastLinePoint()
        {
            // The last entry is removed from both lists, so they stay the same length.
            _linePoints.RemoveAt(_linePoints.Count - 1);
            KeyPoints.RemoveAt(KeyPoints.Count - 1);
        }
        #endregion
    }
}
