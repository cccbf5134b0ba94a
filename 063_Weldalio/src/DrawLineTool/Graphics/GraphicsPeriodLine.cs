/*
 * Draws equally spaced vertical lines across the plot area, using the horizontal gap between the
 * two anchors as the spacing. Lines repeat from the first anchor in the direction of the second
 * until they pass the plot-area edge. Draw labels each line with a running bar count, worked out
 * from how many bar widths fit in one step. Contains first checks the anchored part, then repeats
 * Draw's stepping to hit-test each visible line. Appearance defaults come from the shared
 * PeriodLine settings in NewLinePropertyManger.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.DrawLineTool;
using Weldalio.DrawLineTool.Util;
using Weldalio.Field.Chart;
using Weldalio.Field.Chart.Grouper;
using Weldalio.Field.Chart.Manage;
using Weldalio.Field.Chart.Plugin;
using Weldalio.Field.Chart.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsPeriodLine : PeriodLineBase
    {
        public GraphicsPeriodLine() :
            this(default(Point), default(Point))
        { 
        
        }

        public override int ID
        {
            get { return 26; }
        }

        public override string Name
        {
            get { return "等周期线"; }
        }

        /// <summary>
        /// Takes brush, opacity, thickness, dash style and the label flag from the shared
        /// PeriodLine defaults.
        /// </summary>
        public GraphicsPeriodLine(Point start, Point end)
            : base(start, end)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // PrepareDrawSuccessed gates everything below, including the key-point labels and
            // base.Draw.
            if (!PrepareDrawSuccessed(drawingContext))
            {
                return;
            }

            double stickWidth = ChartFunction.GetStickWidth();
            double everyInterval = _secondPoint.X - _firstPoint.X;
            double interval = stickWidth;

            // The minimum step is one stick width, clamped to at least 1 px; an anchor gap smaller
            // than that becomes 0, so the loop below breaks on its first pass and draws no lines.
            if (interval < 1.0)
            {
                interval = 1.0;
            }

            if (Math.Abs(everyInterval) < Math.Abs((double)interval))
            {
                everyInterval = 0.0;
            }

            var area = ChartFunction.PlotAreaData().GetPlotArea();
            //从_firstPoint开始绘制等间隔线
            double startX = _firstPoint.X;

            //每条竖线的间隔
            bool isCandle = ChartFunction.IsCandle();
            // oneboother is the pixel width of one bar: stick gap plus stick width in candle mode,
            // otherwise plot width divided by the X-axis count.
            double oneboother = -1;
            if(isCandle)
            {
                oneboother = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            }
            else
            {
                oneboother = ChartFunction.PlotAreaData().PlotAreaWidth / ChartFunction.GetXAxisCount();
            }    
           
            //计算当前间隔和oneboother的公倍数，每count*oneboother长度画竖线
            int count = (int)Math.Ceiling(Math.Abs(everyInterval) / oneboother);
            // realNumber adds count on each step, giving each line's bar offset from the first
            // anchor; for example, a 50 px gap with 12 px per bar gives count = ceil(4.17) = 5, so
            // the labels read 5, 10, 15 and so on.
            int realNumber = 0;
            if (interval == 0.0)
            {
                Point start = new Point(startX, area.Top);
                Point end = new Point(startX, area.Bottom);
                DrawTwoPointLine(drawingContext, _normalPen ,start, end);

                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        FormattedText mark = DrawlineUtil.GetFormattedText("0", _lineBrush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                        Point markPoint = new Point(startX + 2, area.Top);
                        drawingContext.DrawText(mark, markPoint);
                    }
                }
            }
            else
            {
                do
                {
                    // The first line lands one step from the first anchor, at the second anchor's
                    // X.
                    startX += everyInterval;
                    realNumber += count;

                    if(Math.Abs(everyInterval) < interval)
                    {
                        break;
                    }

                    // Lines stop once past the far edge in the stepping direction; lines not yet
                    // inside the area are skipped with continue, which in a do-while(true) just
                    // loops again, so stepping carries on until they enter it.
                    if (everyInterval > 0)
                    {
                        if (startX > area.Right)
                        {
                            break;
                        }

                        if (startX < area.Left)
                        {
                            continue;
                        }
                    }
                    else if (everyInterval < 0)
                    {
                        if (startX < area.Left)
                        {
                            break;
                        }

                        if (startX > area.Right)
                        {
                            continue;
                        }
                    }

                    Point start = new Point(startX, area.Top);
                    Point end = new Point(startX, area.Bottom);
                    drawingContext.DrawLine(_normalPen, start, end);
                    // Shareable is set here only once at least one line has actually been drawn.
                    this.Shareable = true;

                    if (IsShowTextMark.HasValue)
                    {
                        if (IsShowTextMark.Value)
                        {
                            // Each label shows the accumulated bar count, 2 px right of its line
                            // at the top of the plot area.
                            FormattedText mark = DrawlineUtil.GetFormattedText(Math.Abs(realNumber).ToString(), _lineBrush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                            Point markPoint = new Point(startX + 2, area.Top);
                            drawingContext.DrawText(mark, markPoint);
                        }
                    }
                }
                while (true);
            }

            if (this.SettingKeyPoints)
            {
                // Index labels sit 5 px left of each anchor and 6 px below it.
                this.DrawKeyPointIndex(drawingContext, 1, new Point(this._firstPoint.X - 5, this._firstPoint.Y + 6), this._lineBrush);
                this.DrawKeyPointIndex(drawingContext, 2, new Point(this._secondPoint.X - 5, this._secondPoint.Y + 6), this._lineBrush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            //先判断是否在两点间开始即两点实线外直接检验
            if (IsPeriodLineContainsPoint(point))
            {
                return true;
            }

            // Recomputes Draw's stepping with the clamped stick width as both the minimum gap and
            // the stop threshold; a gap under one stick width breaks the loop at once, leaving
            // only the check above able to match.
            var area = ChartFunction.PlotAreaData().GetPlotArea();
            double everyInterval = _secondPoint.X - _firstPoint.X;
            double stickWidth = ChartFunction.GetStickWidth();

            if (stickWidth < 1.0)
            {
                stickWidth = 1.0;
            }

            if (Math.Abs(everyInterval) < Math.Abs(stickWidth))
            {
                everyInterval = 0.0;
            }

            double startX = _firstPoint.X;

            if (stickWidth == 0.0)
            {
                return base.IsContainsPoint(point, new Point(startX, area.Top), new Point(startX, area.Bottom));
            }
            else
            {
                do
                {
                    startX += everyInterval;

                    if (Math.Abs(everyInterval) < stickWidth)
                    {
                        break;
                    }

                    // Same edge rules as Draw: stop past the far edge and skip lines that are not
                    // yet on screen.
                    if (everyInterval > 0)
                    {
                        if (startX > area.Right)
                        {
                            break;
                        }

                        if (startX < area.Left)
                        {
                            continue;
                        }
                    }
                    else if (everyInterval < 0)
                    {
                        if (startX < area.Left)
                        {
                            break;
                        }

                        if (startX > area.Right)
                        {
                            continue;
                        }
                    }

                    // Hit-tests the full-height vertical line at this step; the first match
                    // returns true, and leaving the loop means no line matched.
                    if (base.IsContainsPoint(point, new Point(startX, area.Top), new Point(startX, area.Bottom)))
                    {
                        return true;
                    }
                }
                while (true);

                return false;
            }

        }
    }
}
