/*
 * Base for chart lines made of several level lines, each described by a LinePropertyConfig in
 * LineConfigs with an index, scale, brush key, opacity, checked flag and two end points.
 * SetDefaultValue rebuilds that list from supplied configs while keeping extra properties per
 * index. IsMultiHorizonLineContains hit-tests the anchor lines and every checked level as
 * horizontal segments. DrawExtrendBackground fills the band between each neighbouring pair of
 * levels, following the plot-area border where a level's ends sit on its edges.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Model;
using Weldalio.Util;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    public abstract class GraphicsMultiScaleLinesBase : GraphicsCommon
    {
        /// <summary>
        /// Entries are looked up by Index, not by position; nothing here prevents two entries with
        /// the same Index.
        /// </summary>
        public List<LinePropertyConfig> LineConfigs = new List<LinePropertyConfig>();

        public abstract void ResetDefaultValue();

        public GraphicsMultiScaleLinesBase(Point first)
            : base(first)
        {
        }
        public GraphicsMultiScaleLinesBase(Point first, Point second)
                : base(first, second)
        {

        }

        public GraphicsMultiScaleLinesBase(Point first, Point second, Point third)
            : base(first, second, third)
        {
        }

        /// <summary>
        /// Replaces LineConfigs with one entry per supplied config. Only Index, Scale, IsChecked,
        /// Brushkey, Opacity, Content and ExtraProperty are carried over, and any non-empty
        /// ExtraProperty the old list held for an index is reattached to the new entry with that
        /// index.
        /// </summary>
        public void SetDefaultValue(List<LinePropertyConfig> linePropertyConfigs, MultiScaleLineBase multiScaleLine)
        {
            Dictionary<int, Dictionary<string, string>> extraProperty = new Dictionary<int, Dictionary<string, string>>();

            // Collected before clearing, because the old entries are the only source of the extra
            // properties; with two old entries of the same Index, the later one wins.
            foreach (var config in LineConfigs)
            {
                if (config.ExtraProperty.Count > 0)
                {
                    extraProperty[config.Index] = config.ExtraProperty;
                }
            }

            LineConfigs.Clear();

            foreach (var config in linePropertyConfigs)
            {
                var property = new Dictionary<string, string>();

                // The saved dictionary itself is attached, not a copy; an index with no saved
                // extras gets a fresh empty one.
                if (extraProperty.ContainsKey(config.Index))
                {
                    property = extraProperty[config.Index];
                }

                SetPropertyDefaultValue(config.Index, config.Scale, config.IsChecked, config.Brushkey, config.Opacity, config.Content, property);
            }

            // 从十以后，设置成默认值，是因为以前的老版本，画线属性记录为10个配置。以后进行了调整，所以所有的画线，都要显示默认的配置.
            if (multiScaleLine != null && linePropertyConfigs.Count == 10)
            {
                // 扩展线增加时，没有10宣告的，也需要增加.
                multiScaleLine.InitLinePropertyConfigs();
                // InitLinePropertyConfigs is called on the supplied line first; then only its
                // entries with Index above 10 are appended, each with an empty extra-property
                // dictionary, after the ten supplied ones.
                foreach (var config in multiScaleLine.LinePropertyConfigs)
                {
                    if (config.Index > 10)
                    {
                        SetPropertyDefaultValue(config.Index, config.Scale, config.IsChecked, config.Brushkey, config.Opacity, config.Content, new Dictionary<string, string>());
                    }
                }
            }
        }
        /// <summary>
        /// Appends a new entry without checking for an existing Index, so a repeated index adds a
        /// second entry that GetLineConfig will not return.
        /// </summary>
        public void SetPropertyDefaultValue(int i, double scale, bool isChecked, string brushKey, double opacity, string content, Dictionary<string, string> extraProperty)
        {
            LineConfigs.Add(new LinePropertyConfig
            {
                Index = i,
                Scale = scale,
                Brushkey = brushKey,
                IsChecked = isChecked,
                Opacity = opacity,
                Content = content,
                ExtraProperty = extraProperty
            });
        }

        /// <summary>
        /// List.Find returns the first entry with this index, or null when there is none.
        /// </summary>
        public LinePropertyConfig GetLineConfig(int i)
        {
            return LineConfigs.Find(x => x.Index == i);
        }

        /// <summary>
        /// True when the point hits the first anchor's horizontal line, the second anchor's when
        /// hasTwoLine is set, or any checked level; all lines span the same leftX to rightX extent.
        /// </summary>
        public bool IsMultiHorizonLineContains(Point point, bool hasTwoLine)
        {
            var area = ChartFunction.PlotAreaData().GetPlotArea();
            // Returns false at once whenever IsOutRange returns false for this point and the plot
            // area.
            if (!IsOutRange(point, area))
            {
                return false;
            }

            // One horizontal extent, derived from both anchors and the plot area, is shared by
            // every line tested below.
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, area, out double leftX, out double rightX);

            var firstP_Left = new Point(leftX, _firstPoint.Y);
            var firstP_Right = new Point(rightX, _firstPoint.Y);

            if (IsContainsPoint(point, firstP_Left, firstP_Right))
            {
                return true;
            }
            if (hasTwoLine)
            {
                var secondPLeft = new Point(leftX, _secondPoint.Y);
                var secondPRight = new Point(rightX, _secondPoint.Y);
                if (IsContainsPoint(point, secondPLeft, secondPRight))
                {
                    return true;
                }
            }

            return IsContainLine(point, leftX, rightX);
        }
        /// <summary>
        /// 绘制扩展背景色，多级水平线才需要
        /// </summary>
        /// <param name="drawingContext"></param>
        public void DrawExtrendBackground(DrawingContext drawingContext, Point start, Point end, List<LinePropertyConfig> extrendLinePoints, bool useIndexBrush)
        {
            // Each band is one closed, filled polygon: from the previous level's FirstPoint to its
            // SecondPoint, round the right side to the current level's SecondPoint, to its
            // FirstPoint, then round the left side back to the start. Plot-area corners are
            // inserted where the two ends lie on different edges, so the fill follows the border
            // instead of cutting across the rectangle. Edge tests use exact equality, so end
            // points must sit exactly on area.Top, Bottom, Left or Right for a corner to be added.
            var area = ChartFunction.PlotAreaData().GetPlotArea();

            // 四个点，一定顺序是顺时针或者顺时针
            // 对于extend需要分段绘制，extrendLine.Count
            for (int i = 1; i < extrendLinePoints.Count; i++)
            {
                // Levels whose scales differ by under 0.01 enclose almost no area, so that pair is
                // skipped and the next pair is tried.
                if (System.Math.Abs(extrendLinePoints[i - 1].Scale - extrendLinePoints[i].Scale) < 0.01)
                {
                    continue;
                }
                var geo = new StreamGeometry();
                using (StreamGeometryContext ctx = geo.Open())
                {
                    ctx.BeginFigure(extrendLinePoints[i - 1].FirstPoint, true /* is filled */, true /* is closed */);
                    ctx.LineTo(extrendLinePoints[i - 1].SecondPoint, true /* is stroked */, false /* is smooth join */);
                    // When start and end share X, the right side joins the two SecondPoints
                    // directly. If they also share Y, break leaves the for loop itself, so no band
                    // from this pair onward is drawn.
                    if (start.X == end.X)
                    {
                        // 说明是nextChecked，垂直线
                        if (start.Y == end.Y)
                        {
                            // 无线，不绘制
                            break;
                        }
                        ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                    }
                    else
                    {
                        // 说明 當前線在中這個區域，直接画
                        if (extrendLinePoints[i - 1].SecondPoint.Y <= end.Y)
                        {
                            // 那么本次的终结点有可能是以三个顶点之一结束而判断
                            if (extrendLinePoints[i - 1].SecondPoint.Y == area.Top)
                            {
                                // Here the previous right end lies at or above end.Y. From the top
                                // edge, a current end also on the top edge needs no corner; one on
                                // the right edge needs top-right; any other goes through top-right
                                // and bottom-right.
                                if (extrendLinePoints[i].SecondPoint.Y == area.Top)
                                {
                                    // 说明不需要顶点,直接从A链接到B
                                    ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                                }
                                else
                                {
                                    //如果i为最右侧，则只需要加右上的点
                                    // 自己计算，省去 偏差太大时无法判断 AtCornerLeftTop引起的bug
                                    if (extrendLinePoints[i].SecondPoint.X == area.Right)
                                    {
                                        ctx.LineTo(area.TopRight, true /* is stroked */, false /* is smooth join */);
                                    }
                                    else
                                    {
                                        ctx.LineTo(area.TopRight, true /* is stroked */, false /* is smooth join */);
                                        ctx.LineTo(area.BottomRight, true /* is stroked */, false /* is smooth join */);
                                    }
                                    ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                                }
                            }
                            else
                            {
                                // 如果是底部Y=Bottom,则需要加入右下角，
                                if (extrendLinePoints[i].SecondPoint.Y == area.Bottom)
                                {
                                    // Otherwise, a current end on the bottom or top edge adds the
                                    // matching right corner before reaching it; any other end is
                                    // joined directly.
                                    ctx.LineTo(area.BottomRight, true /* is stroked */, false /* is smooth join */);
                                }
                                else if (extrendLinePoints[i].SecondPoint.Y == area.Top)
                                {
                                    ctx.LineTo(area.TopRight, true /* is stroked */, false /* is smooth join */);
                                }
                                ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                            }
                        }
                        else
                        { // 那么本次的终结点有可能是以三个顶点之一结束而判断
                            // Mirror of the branch above for a previous right end below end.Y,
                            // with bottom and top swapped.
                            if (extrendLinePoints[i - 1].SecondPoint.Y == area.Bottom)
                            {
                                if (extrendLinePoints[i].SecondPoint.Y == area.Bottom)
                                {
                                    // 说明不需要顶点,直接从A链接到B
                                    ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                                }
                                else
                                {
                                    //如果i为最右侧，则只需要加右上的点
                                    if (extrendLinePoints[i].SecondPoint.X == area.Right)
                                    {
                                        ctx.LineTo(area.BottomRight, true /* is stroked */, false /* is smooth join */);
                                    }
                                    else
                                    {
                                        ctx.LineTo(area.BottomRight, true /* is stroked */, false /* is smooth join */);
                                        ctx.LineTo(area.TopRight, true /* is stroked */, false /* is smooth join */);
                                    }
                                    ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                                }
                            }
                            else
                            {
                                // 如果是底部Y=Bottom,则需要加入右下角，
                                if (extrendLinePoints[i].SecondPoint.Y == area.Top)
                                {
                                    ctx.LineTo(area.TopRight, true /* is stroked */, false /* is smooth join */);
                                }
                                else if (extrendLinePoints[i].SecondPoint.Y == area.Bottom)
                                {
                                    ctx.LineTo(area.BottomRight, true /* is stroked */, false /* is smooth join */);
                                }
                                ctx.LineTo(extrendLinePoints[i].SecondPoint, true /* is stroked */, false /* is smooth join */);
                            }
                        }
                    }
                    // Right side finished; the outline now runs along the current level and
                    // returns along the left side to the previous level's FirstPoint.
                    ctx.LineTo(extrendLinePoints[i].FirstPoint, true /* is stroked */, false /* is smooth join */);

                    // Left side: a current left end on the top edge adds top-left, or bottom-left
                    // then top-left when the previous left end is on the bottom edge.
                    if (extrendLinePoints[i].FirstPoint.Y == area.Top)
                    {
                        // 那么本次的终结点有可能是以三个顶点之一结束而判断
                        if (extrendLinePoints[i - 1].FirstPoint.X == area.Left)
                        {
                            ctx.LineTo(area.TopLeft, true /* is stroked */, false /* is smooth join */);
                            ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
                        }
                        else if (extrendLinePoints[i - 1].FirstPoint.Y == area.Bottom)
                        {
                            ctx.LineTo(area.BottomLeft, true /* is stroked */, false /* is smooth join */);
                            ctx.LineTo(area.TopLeft, true /* is stroked */, false /* is smooth join */);
                        }
                        ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
                    }
                    else if (extrendLinePoints[i].FirstPoint.Y == area.Bottom)
                    {
                        // A current left end on the bottom edge joins a previous end on the same
                        // edge directly; otherwise bottom-left is added, plus top-left unless the
                        // previous end is on the left edge.
                        if (extrendLinePoints[i - 1].FirstPoint.Y == area.Bottom)
                        {
                            // 说明不需要顶点,直接从A链接到B
                            ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
                        }
                        else
                        {
                            if (extrendLinePoints[i - 1].FirstPoint.X == area.Left)
                            {
                                ctx.LineTo(area.BottomLeft, true /* is stroked */, false /* is smooth join */);
                            }
                            else
                            {
                                ctx.LineTo(area.BottomLeft, true /* is stroked */, false /* is smooth join */);
                                ctx.LineTo(area.TopLeft, true /* is stroked */, false /* is smooth join */);
                            }
                            ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
                        }
                    }
                    else
                    {
                        // Current left end on neither top nor bottom: add the corner matching the
                        // edge the previous left end lies on, if any.
                        if (extrendLinePoints[i - 1].FirstPoint.Y == area.Bottom)
                        {
                            ctx.LineTo(area.BottomLeft, true /* is stroked */, false /* is smooth join */);
                        }
                        if (extrendLinePoints[i - 1].FirstPoint.Y == area.Top)
                        {
                            ctx.LineTo(area.TopLeft, true /* is stroked */, false /* is smooth join */);
                        }
                        ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true /* is stroked */, false /* is smooth join */);
                    }
                    ctx.Close();
                }
                // 垂直方向，指定使用第二个点即index对应的颜色
                string brushKeyString;
                double opacity;
                // With useIndexBrush set and a current Index other than 0, the band takes the
                // current level's brush and opacity, otherwise the previous level's. Example:
                // levels with Index 2 and 3 and useIndexBrush true give level 3's colour.
                if (useIndexBrush && extrendLinePoints[i].Index != 0)
                {
                    brushKeyString = extrendLinePoints[i].Brushkey;
                    opacity = extrendLinePoints[i].Opacity;
                }
                else
                {
                    // 其他用第一个点的颜色
                    brushKeyString = extrendLinePoints[i - 1].Brushkey;
                    opacity = extrendLinePoints[i - 1].Opacity;
                }
                Brush myBrush = SolidColorBrushes.MakeOpacityBrush(brushKeyString, opacity);
                // Filled with a null pen, so bands get no outline.
                drawingContext.DrawGeometry(myBrush, null, geo);
            }
        }

        /// <summary>
        /// Tests each checked level as a horizontal segment at its FirstPoint's Y across leftX to
        /// rightX; unchecked levels never hit.
        /// </summary>
        private bool IsContainLine(Point point, double leftX, double rightX)
        {
            foreach (var config in LineConfigs)
            {
                if (config.IsChecked)
                {
                    var firstPLeft = new Point(leftX, config.FirstPoint.Y);
                    var firstPRight = new Point(rightX, config.FirstPoint.Y);
                    if (IsContainsPoint(point, firstPLeft, firstPRight))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
