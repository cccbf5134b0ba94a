/*
 * Labels a trend chart with rise and fall counts that formulas.get_9zhuan_rise_data and
 * get_9zhuan_fall_data compute over the latest prices. InitVisualParameter rebuilds textDataSet
 * through InitData and hands it to textVisual; CalcPlotData is empty, so all the work happens
 * there. Each label sits at the price's pixel position, above it for a rise count and below it for
 * a fall count, and a count of 9 is drawn larger in its own colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization;
using Weldalio.Sdk.Misc;
using Weldalio.UI;


namespace Weldalio.DataVisualization
{
    public class Trend9ZhuanHandler : TrendIndicatorsBaseDataHandler
    {
        private IFormattedTextVisual textVisual = new FormattedTextVisual();
        FormattedTextDataSet textDataSet = new FormattedTextDataSet();
        public Trend9ZhuanHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            // Labels share the grid's z-index layer.
            CanvasLayered.SetZIndex(textVisual.AsDrawingVisual(), TrendCandleZIndexValue.GRID);
            this.visualList.Add(textVisual);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
        }

        /// <summary>
        /// The cast requires the visual's DataParameter to be a SeriesDataSet; InitVisualParameter
        /// sets it to textDataSet.
        /// </summary>
        public override void ClearData()
        {
            ((SeriesDataSet)textVisual.DataParameter).Clear();
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // No cursor target: it always returns (0,0) with the date unchanged.
            return new Tuple<Point, DateTime>(new Point(0, 0), date);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // Returns a new empty list on each call.
            return new List<MainTitleArgs>();
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(textVisual, VisualType.MainVisual);
        }

        public override void InitVisualParameter()
        {
            InitData();
            textVisual.DataParameter = textDataSet;
        }

        private void InitData()
        {
            // Labels are cleared before the guards, so missing data leaves no stale labels.
            textDataSet.points.Clear();
            if (_trendDataHandler == null)
            {
                return;
            }
            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }
            // Prices come only from entries that carry latest, so position j in items matches the
            // j-th such entry; NaN prices are kept so that positions stay aligned.
            List<double> items = new List<double>();
            foreach (var item in trend_replied.data)
            {
                if (item.field_values.ContainsKey(Weldalio.Core.QuoteFields.latest))
                {
                    items.Add(item.field_values[Weldalio.Core.QuoteFields.latest].ValueAsDouble());
                }
            }
            var datas = items.ToArray();
            // The rise and fall counts fill arrays of the same length as the price array, one count per point.
            int[] uptimes = new int[items.Count];
            formulas.get_9zhuan_rise_data(datas, uptimes, true);
            int[] downtimes = new int[items.Count];
            formulas.get_9zhuan_fall_data(datas, downtimes, true);
            // index follows that same order: on every path below it advances once for each entry
            // with latest, and never for other entries.
            int index = 0;
            textDataSet.points.Clear();
            foreach (var item in trend_replied.data)
            {
                if (item.field_values.ContainsKey(QuoteFields.latest))
                {
                    if (double.IsNaN(item.field_values[QuoteFields.latest].ValueAsDouble()))
                    {
                        index++;
                        continue;
                    }
                    if (uptimes[index] > 0 || downtimes[index] > 0)
                    {
                        var x = this._trendDataHandler.GetMouseXByDatetime(item.date_time);
                        // Entries whose time maps to an x at or left of zero get no label.
                        if (x <= 0)
                        {
                            index++;
                            continue;
                        }
                        this._trendDataHandler.GetMouseYbyYValue(item.field_values[QuoteFields.latest].ValueAsDouble(), out var y);
                        // A rise takes precedence when both counts are positive: rise labels go 32
                        // pixels above the price and fall labels 12 below. Example: y 200 with a
                        // rise count of 3 puts the label at 168.
                        if (uptimes[index] > 0)
                        {
                            y -= 32;
                        }
                        else if (downtimes[index] > 0)
                        {
                            y += 12;
                        }
                        var point = new Point(x, y);
                        // The default style is Pink6 at one size below the smallest font; a count
                        // of exactly 9 uses Green6 for a rise or DataRise for a fall, at one size
                        // above the smallest font.
                        Brush brush = Theme.Brushes[BrushKeys.Pink6];
                        var size = Theme.Fonts.Smallest - 1;
                        if (uptimes[index] == 9)
                        {
                            brush = Theme.Brushes[BrushKeys.Green6];
                            size = Theme.Fonts.Smallest + 1;
                        }
                        else if (downtimes[index] == 9)
                        {
                            brush = Theme.Brushes[BrushKeys.DataRise];
                            size = Theme.Fonts.Smallest + 1;
                        }
                        FormattedText formattedText = null;
                        // The text shows the rise count when it is positive, otherwise the fall
                        // count.
                        if (uptimes[index] > 0)
                        {
                            formattedText = ChartHelpers.GetFormattedText(Math.Abs((int)uptimes[index]).ToString(), brush, size);
                        }
                        else
                        {
                            formattedText = ChartHelpers.GetFormattedText(Math.Abs((int)downtimes[index]).ToString(), brush, size);
                        }
                        var fpoint = new FormattedTextPoint(point, formattedText);
                        this.textDataSet.points.Add(fpoint);
                    }
                    index++;
                }
            }
        }


    }
}
