/*
 * Builds the horizontal grid lines and per-line axis labels for a candle indicator's Y axis. Each
 * ratio step from GetYRatio is added to a running total, and that position gives both a grid line
 * and a label entry. The label colour comes from comparing the axis value at that position with 0,
 * using the unchanged, rise and fall brushes.
 */
using System.Collections.Generic;

using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System.Windows;
using Flight.Base;
using System.Windows.Media;
using Jalsavan.Sdk;
using Weldalio.Util;
using ChartShowConfig = Weldalio.Sdk.ChartShowConfig;

namespace Weldalio.DataVisualization
{
    public class CandleIndicatorYAxisHandler : YAxisHandler
    {
        public override List<LineParameter> GetHorizontalParameter()
        {
            // All three collections are cleared first, so each call rebuilds its output instead of
            // appending to the last call's lines and labels.
            YGridLineParameter.Clear();
            _gridLineParam.Lines.Clear();
            YLineRatioList.Clear();

            // The ratios are increments, not positions: for 0.25, 0.25, 0.25 the running total
            // gives lines at 0.25, 0.5 and 0.75.
            List<double> ratioList = GetYRatio();
            double lastRatio = 0;
            int index = 0;
            _gridLineParam.LinePen = Pens.MakePen(BrushKeys.L1, ChartHelpers.GridLineNormalLineThickness, DashStyles.Solid);
            YGridLineParameter.Add(_gridLineParam);
            foreach (var ratio in ratioList)
            {
                YAxisParameter yAxisParameter = new YAxisParameter();
                lastRatio += ratio;
                var point = GetPointsByRatio(lastRatio);

                // The configuration is read again on every pass, so a change to the splitter
                // setting shows on the next rebuild.
                if (AppService.ConfigAccessor.Get<ChartShowConfig>().KLineHorSplitter)
                {
                    _gridLineParam.Lines.Add(new LinePoint(point.Item1, point.Item2));
                }
                else
                {
                    // With the splitter off, only the first and last positions get grid lines, but
                    // every position still gets a label entry below.
                    if (index == 0 || index == ratioList.Count - 1)
                    {
                        _gridLineParam.Lines.Add(new LinePoint(point.Item1, point.Item2));
                    }
                }

                //换颜色
                yAxisParameter.YRatioColor = YAxisColorScheme.GetComparedWithBaseBrush(0, ((ContinousAxis<double>)axis_ya).ConvertRatioToValue(lastRatio), Theme.Brushes[BrushKeys.DataUnchanged], Theme.Brushes[BrushKeys.DataRise], Theme.Brushes[BrushKeys.DataFall]);
                yAxisParameter.YRatioValue = lastRatio;
                YLineRatioList.Add(yAxisParameter);
                index++;
            }
            // The returned list always holds exactly one entry, the shared grid-line parameter,
            // which carries every line.
            return YGridLineParameter;
        }
    }
}
