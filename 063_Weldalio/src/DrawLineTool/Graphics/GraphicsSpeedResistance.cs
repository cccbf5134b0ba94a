/*
 * Draws a speed-resistance fan from the first anchor. It has a solid base ray through the second
 * anchor and one dotted ray per checked level config, and each ray is extended to the plot area's
 * edge. On every call, Draw rebuilds two collections through UpdateCheckedLineProperty: the ray
 * list (_speedLinePoints), which holds a scale -1 base entry plus the checked levels sorted by
 * scale, and the label table (_speedTaggingPoints). It then fills the wedges between neighbouring
 * rays, strokes the rays and writes scale and angle labels. Contains hit-tests against the rays
 * kept by the most recent Draw. Checked configs also get their ray end written back into
 * FirstPoint, which DrawLine reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;


namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 速阻线图形
    /// </summary>
    public class GraphicsSpeedResistance : GraphicsMultiScaleLinesBase
    {

        /// <summary>
        /// 默认构造函数 
        /// </summary>
        public GraphicsSpeedResistance()
            : this(new Point(), new Point())
        {
        }

        public override int ID { get; } = 81;

        public override string Name { get; }
            = "速阻线";

        /// <summary>
        /// 速度阻力线价格标识点信息
        /// </summary>
        private Dictionary<Point, string> _speedTaggingPoints = new Dictionary<Point, string>();

        /// <summary>
        /// 实际显示的橙黄四条线集合
        /// </summary>
        private List<LinePropertyConfig> _speedLinePoints = new List<LinePropertyConfig>();

        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="start">允许绘制图线的起点坐标</param>
        /// <param name="end">允许绘制图线的终点坐标</param>
        public GraphicsSpeedResistance(Point start, Point end)
            : base(start, end)
        {
            // Style, level configs and the label switch all come from the shared SpeedResistance
            // defaults in NewLinePropertyManger, so a new instance starts from whatever those
            // defaults hold at construction time.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineThickness;
            // SetDefaultValue receives the stored level configs together with a fresh
            // SpeedResistance object; ResetDefaultValue makes the same call with null as the
            // second argument.
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs, new SpeedResistance());
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.IsShowTextMark;

        }

        /// <summary>
        /// 重置为默认值
        /// </summary>
        public override void ResetDefaultValue()
        {
            // The reset starts from the configs a new SpeedResistance produces after
            // InitLinePropertyConfigs, not from the stored defaults the constructor reads.
            var defaulValue = new SpeedResistance();
            defaulValue.InitLinePropertyConfigs();
            SetDefaultValue(defaulValue.LinePropertyConfigs, null);
        }

        /// <summary>
        /// 绘制图形函数
        /// 1.通过切线交点与线的交点定线的端点，绘制线的底部是基础线，
        ///     橙色的线是上面分解四条线当中的第一条线
        /// 2.下面绘制的顺序
        ///     先绘制浅色区域，下面懂三条线是最下面绘制的
        ///         浅色的索引等于其他颜色的线的索引减一
        /// 3.最后绘制橙黄四条线
        /// 4.绘制标识文本框内的金额和角度文本
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // When HalfGraphicsIsOutArea rejects the anchors, nothing is drawn and neither the ray
            // list nor the label table is refreshed; Contains returns false through the same
            // check.
            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Both outputs start as the anchors themselves, so if GetSeglineByTwoPoints leaves
            // them unchanged the base ray stays the plain anchor-to-anchor segment.
            Point upOrDownPoint = _firstPoint, upOrDownPoint2 = _secondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea,
                _firstPoint, _secondPoint, ref upOrDownPoint, ref upOrDownPoint2);
            // The base ray ends at the clipped end that lies in the drag direction: upOrDownPoint
            // when the second anchor is left of the first, otherwise upOrDownPoint2, which
            // includes the vertical case of equal X.
            Point basePoint;
            if (_secondPoint.X < _firstPoint.X)
            {
                basePoint = upOrDownPoint;
            }
            else
            {
                basePoint = upOrDownPoint2;
            }
            // In this class Shareable is only ever set to true, here and in
            // UpdateCheckedLineProperty. When no ray crosses the plot area, the early return below
            // therefore depends on the value it already had.
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, basePoint))
            {
                this.Shareable = true;
            }
            // Index 0 with scale -1 stands for the base ray. After the sort by scale, it stays at
            // the head of the list as long as every level scale is above -1, so DrawBackground's
            // first wedge runs from the base ray to the lowest level.
            this._speedLinePoints.Clear();
            _speedLinePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Scale = -1,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = basePoint,
                Opacity = 0
            });
            // Must run before DrawBackground and DrawLine: it appends the level rays, sorts the
            // list and writes each checked config's FirstPoint that DrawLine reads.
            UpdateCheckedLineProperty(plotArea);
            if (!Shareable)
            {
                return;
            }
            // The wedges are filled first, so the solid base ray and the dotted level rays are
            // painted over them.
            DrawBackground(drawingContext);
            //绘制橙色这条线
            drawingContext.DrawLine(_normalPen, _firstPoint, basePoint);
            DrawLine(_dotPen, drawingContext);
            // A null IsShowTextMark hides the labels just as false does.
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    // Labels are the fixed "0.000" tag beside the second anchor plus one scale tag
                    // per checked level, all placed by UpdateCheckedLineProperty.
                    foreach (var kvp in _speedTaggingPoints)
                    {
                        var priceText = DrawlineUtil.GetFormattedText(kvp.Value, _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                        Point point = new Point(kvp.Key.X, kvp.Key.Y);
                        drawingContext.DrawText(priceText, point);
                    }
                    //绘制角度信息
                    DrawSpeedAngleText(drawingContext);
                }
            }
            // Key-point markers and the base class drawing come last, on top of the rays and
            // labels.
            base.DrawSpeedMultiKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // An anchor left at the origin, as the default constructor creates it, is treated as
            // not yet placed and is never hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0) { return false; }
            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }
            // Hit testing uses the rays saved by the last Draw, including the base ray through its
            // scale -1 entry, so a point on any shown ray counts.
            foreach (var item in _speedLinePoints)
            {
                if (IsContainsPoint(point, _firstPoint, item.FirstPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 绘制线
        /// </summary>
        /// <param name="pen">线条样式</param>
        /// <param name="drawingContext">图形上下文</param>
        private void DrawLine(System.Windows.Media.Pen pen, DrawingContext drawingContext)
        {
            // Each checked config's FirstPoint holds the clipped ray end written by
            // UpdateCheckedLineProperty earlier in the same Draw; unchecked configs are skipped.
            foreach (var line in LineConfigs)
            {
                if (line.IsChecked)
                {
                    drawingContext.DrawLine(pen, _firstPoint, line.FirstPoint);
                }
            }
        }

        /// <summary>
        /// 绘制角度文本
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawSpeedAngleText(DrawingContext drawingContext)
        {
            string angle;
            Point point;
            point = new Point();
            // A vertical drag would divide by zero in the slope, so it is reported as 90 degrees.
            // The label sits 30 px left of the first anchor, below it when the second anchor is
            // above, and above it otherwise.
            if (_secondPoint.X == _firstPoint.X)
            {
                angle = "90";
                if (_secondPoint.Y < _firstPoint.Y)
                {
                    point = new Point(_firstPoint.X - 30, _firstPoint.Y + 10);
                }
                else
                {
                    point = new Point(_firstPoint.X - 30, _firstPoint.Y - 25);
                }
            }
            else
            {
                // The angle is the absolute slope in whole degrees, so it ignores direction:
                // anchors (100,200) and (200,100) give atan(100/100) = 45, and so does the
                // mirrored drag to (0,100).
                angle = (Math.Atan(Math.Abs((_secondPoint.Y - _firstPoint.Y) / (_secondPoint.X - _firstPoint.X))) / Math.PI * 180).ToString("F0");
                // Each non-vertical case matches exactly one of these four tests, since X differs
                // and Y is either <= or >. The label goes 60 px left of the anchor when dragging
                // right and at the anchor's X when dragging left; it goes 25 px up when the second
                // anchor is above or level, and 10 px down otherwise.
                if (_secondPoint.Y <= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
                {
                    point = new Point(_firstPoint.X - 60, _firstPoint.Y - 25);
                }
                if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X > _firstPoint.X)
                {
                    point = new Point(_firstPoint.X - 60, _firstPoint.Y + 10);
                }
                if (_secondPoint.Y <= _firstPoint.Y && _secondPoint.X < _firstPoint.X)
                {
                    point = new Point(_firstPoint.X, _firstPoint.Y - 25);
                }
                if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X < _firstPoint.X)
                {
                    point = new Point(_firstPoint.X, _firstPoint.Y + 10);
                }
            }
            // This label uses the theme's C1 brush and the Smaller font, while the level labels
            // use the line brush and the Smallest font.
            var angleText = DrawlineUtil.GetFormattedText($"角度∠：{angle}°", Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(angleText, point);
        }

        /// <summary>
        /// 绘制背景浅色区域
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawBackground(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // _speedLinePoints is sorted by scale with the base ray first, so each step fills the
            // wedge between neighbouring rays i-1 and i; with only the base entry, nothing is
            // filled.
            for (int i = 1; i < _speedLinePoints.Count; i++)
            {
                // The 0.01 tolerance also treats nearly equal scales, such as 0.500 and 0.505, as
                // equal.
                if (Math.Abs(_speedLinePoints[i - 1].Scale - _speedLinePoints[i].Scale) < 0.01)//当两条线的比例相等的时候，不绘画
                    continue;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    // The polygon runs apex, then ray i-1's end, then any plot corners between the
                    // two ends, then ray i's end, then back to the apex. This lets the fill follow
                    // the plot border when the two rays end on different edges.
                    ctx.BeginFigure(_firstPoint, true /* is filled */, true /* is closed */);
                    ctx.LineTo(_speedLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
                    // Only ray i-1 is tested for direction. Every ray is aimed at a point on the
                    // second anchor's vertical, so all of them leave the apex toward the same
                    // side.
                    if (_speedLinePoints[i - 1].FirstPoint.X > _firstPoint.X)//往右边绘制的
                    {
                        // A horizontal ray (end Y equal to the apex) counts as upper only when
                        // entry 0, the base ray, ends above the apex.
                        if (_speedLinePoints[i - 1].FirstPoint.Y < _firstPoint.Y ||
                            (_speedLinePoints[i - 1].FirstPoint.Y == _firstPoint.Y &&
                            _speedLinePoints[0].FirstPoint.Y < _firstPoint.Y))//上弦线的内部直线
                        {
                            // If ray i also ends on the top edge, a straight edge closes the gap.
                            // If it ends on the right edge, the path turns at TopRight. Otherwise
                            // the path passes down the right side through both TopRight and
                            // BottomRight.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)//在绘图区的顶部的时候
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                // Ray i-1 is not on the top edge here, so a corner detour is added
                                // only when ray i ends exactly on the bottom edge (BottomRight) or
                                // the top edge (TopRight).
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                        else//下面弦线的内部直线
                        {
                            // This mirrors the upper case: from the bottom edge the path turns at
                            // BottomRight, and also passes TopRight when ray i ends on neither the
                            // bottom nor the right edge.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                    }
                    else//往左边绘制的
                    {
                        // This uses the same corner logic as the rightward branch, with the Left
                        // corners in place of the Right ones.
                        if (_speedLinePoints[i - 1].FirstPoint.Y < _firstPoint.Y ||
                            (_speedLinePoints[i - 1].FirstPoint.Y == _firstPoint.Y &&
                             _speedLinePoints[0].FirstPoint.Y < _firstPoint.Y))//上弦线的内部直线
                        {
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)//在绘图区的顶部的时候
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                        else
                        {
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                ctx.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                    }
                    // The fill colour and opacity come from ray i, the outer ray of the pair.
                    // While the base entry sorts first, its empty brush key and zero opacity are
                    // never used for a fill.
                    ctx.LineTo(_firstPoint, true, false);
                    ctx.Close();
                }
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(_speedLinePoints[i].Brushkey, _speedLinePoints[i].Opacity);
                drawingContext.DrawGeometry(brush, null, geometry);
            }
        }

        /// <summary>
        /// 更新勾选线条的相关属性
        /// </summary>
        /// <param name="plotArea"></param>
        private void UpdateCheckedLineProperty(Rect plotArea)
        {
            // The label table is rebuilt from scratch on every Draw. Its first entry is the
            // "0.000" tag for the base ray, placed 10 px right of and 6 px above the second
            // anchor.
            _speedTaggingPoints.Clear();
            _speedTaggingPoints.Add(new Point(_secondPoint.X + 10, _secondPoint.Y - 6), "0.000");
            foreach (var line in LineConfigs)
            {
                if (line.IsChecked)
                {
                    // Each level aims at a point on the second anchor's vertical, shifted by scale
                    // × rise, so its rise at that X is (1 − scale) of the base rise. For anchors
                    // (100,200) and (200,100) with scale 0.25: circleScales = -100 × 0.25 = -25,
                    // giving target (200,125) and a rise of 75 instead of 100.
                    var circleScales = (_secondPoint.Y - _firstPoint.Y) * line.Scale;
                    Point upOrDownPoint11 = _firstPoint, upOrDownPoint22 = new Point(_secondPoint.X, _secondPoint.Y - circleScales);
                    // The level ray is extended to the plot area's edges; as with the base ray,
                    // the end that is kept depends on which side of the first anchor the second
                    // anchor lies.
                    DrawlineUtil.GetSeglineByTwoPoints(plotArea,
                        this._firstPoint, new Point(_secondPoint.X, _secondPoint.Y - circleScales), ref upOrDownPoint11, ref upOrDownPoint22);
                    Point textPoint;
                    if (_secondPoint.X < _firstPoint.X)
                    {
                        _speedLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = line.Index,
                            Scale = line.Scale,
                            Brushkey = line.Brushkey,
                            IsChecked = true,
                            FirstPoint = upOrDownPoint11,
                            Opacity = line.Opacity
                        });
                        // Shareable is raised as soon as any level ray crosses the plot area, even
                        // when the base ray does not.
                        if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, upOrDownPoint11))
                        {
                            this.Shareable = true;
                        }
                        // The clipped end is also written back to the config itself, where
                        // DrawLine reads it.
                        line.FirstPoint = upOrDownPoint11;
                        // The label is placed relative to the point GetCircleLineCrossPoint
                        // returns for the two anchors and this ray's end: always 10 px to the
                        // right, and 12 px below when the second anchor is above the first, 12 px
                        // above otherwise.
                        var crossPoint = DrawlineUtil.GetCircleLineCrossPoint(_firstPoint, _secondPoint, upOrDownPoint11);
                        if (_secondPoint.Y < _firstPoint.Y)
                        {
                            textPoint = new Point(crossPoint.X + 10, crossPoint.Y + 12);
                        }
                        else
                        {
                            textPoint = new Point(crossPoint.X + 10, crossPoint.Y - 12);
                        }

                    }
                    else
                    {
                        _speedLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = line.Index,
                            Scale = line.Scale,
                            Brushkey = line.Brushkey,
                            IsChecked = true,
                            FirstPoint = upOrDownPoint22,
                            Opacity = line.Opacity
                        });
                        if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, upOrDownPoint22))
                        {
                            this.Shareable = true;
                        }
                        line.FirstPoint = upOrDownPoint22;
                        var crossPoint = DrawlineUtil.GetCircleLineCrossPoint(_firstPoint, _secondPoint, upOrDownPoint11);
                        if (_secondPoint.Y < _firstPoint.Y)
                        {
                            textPoint = new Point(crossPoint.X + 10, crossPoint.Y + 12);
                        }
                        else
                        {
                            textPoint = new Point(crossPoint.X + 10, crossPoint.Y - 12);
                        }
                    }
                    // Keys are label positions, so a level whose label lands exactly on an earlier
                    // one, such as a second level with the same scale, is dropped rather than
                    // making Add throw.
                    if (!_speedTaggingPoints.ContainsKey(textPoint))
                    {
                        _speedTaggingPoints.Add(textPoint, line.Scale.ToString("F3"));
                    }
                }
            }
            // Ordering is by scale, not geometry. OrderBy is stable, so equal scales keep
            // insertion order and the base entry at -1 stays first.
            _speedLinePoints = _speedLinePoints.OrderBy(x => x.Scale).ToList();
        }
    }
}
