using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The securities overlaid on the candle pane (叠加): each one's candles of the shown days in
    /// its overlap colour, in the current K-line style, scaled to the shown security's close.
    /// </summary>
    public partial class CandlePack
    {
        private sealed class OverlapCandles
        {
            public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> Rows = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            public readonly CandleLineDataSet Data = new CandleLineDataSet();
            public CandleVisual Visual;
            public string BrushKey;
            public bool Hide;
        }

        private readonly Dictionary<Security, OverlapCandles> _overlaps = new Dictionary<Security, OverlapCandles>();

        /// <summary>
        /// The overlaid securities with their colour keys.
        /// </summary>
        public IReadOnlyDictionary<Security, string> OverlapBrushKeys => _overlaps.ToDictionary(p => p.Key, p => p.Value.BrushKey);

        /// <summary>
        /// Takes the overlaid securities given: the others leave the pane; each given one's
        /// candles, colour and hidden flag are taken again.
        /// </summary>
        public async Task SetOverlapsAsync(IEnumerable<OverlapSecuritiy> overlaps)
        {
            var given = overlaps.Where(o => !Security.IsNullOrBad(o.Security)).ToList();
            foreach (var gone in _overlaps.Keys.Where(s => given.All(o => o.Security != s)).ToList())
            {
                bindChart?.AdjustVisuals(_overlaps[gone].Visual, VisualType.MainVisual, CurdType.Remove);
                _overlaps.Remove(gone);
            }
            foreach (var o in given)
            {
                if (!_overlaps.TryGetValue(o.Security, out var overlap))
                {
                    _overlaps[o.Security] = overlap = new OverlapCandles();
                }
                int colorIndex = o.ColorIndex;
                overlap.BrushKey = TrendConfig.GetOverlapBrushkey(OverlapManager.Instance.GetOverlapColor(o.Security, ref colorIndex));
                overlap.Hide = o.LineHide;
                overlap.Rows = await candleDataHandler.RequestOverlapRowsAsync(o.Security);
            }
            UpdateOverlapVisualType();
        }

        /// <summary>
        /// The overlaid securities' visuals made anew in the current K-line style; hidden ones stay
        /// off the pane.
        /// </summary>
        public void UpdateOverlapVisualType()
        {
            foreach (var overlap in _overlaps.Values)
            {
                if (overlap.Visual != null)
                {
                    bindChart?.AdjustVisuals(overlap.Visual, VisualType.MainVisual, CurdType.Remove);
                }
                overlap.Visual = CreateCandleVisual(CandleConfig.CurrentKLineType);
                if (!overlap.Hide)
                {
                    bindChart?.AdjustVisuals(overlap.Visual);
                }
            }
        }

        /// <summary>
        /// The overlaid candles of the shown days; the price axis takes in the shown ones.
        /// </summary>
        private void CalcOverlapData()
        {
            var shown = candleDataHandler.MainCandleSeriesData;
            if (shown.is_empty)
            {
                return;
            }
            double min = shown.lowest, max = shown.highest;
            foreach (var overlap in _overlaps.Values)
            {
                overlap.Data.Clear();
                CandleDataHandler.ScaleOverlapCandles(shown.points, overlap.Rows).ForEach(overlap.Data.Append);
                if (!overlap.Hide && !overlap.Data.is_empty)
                {
                    min = Math.Min(min, overlap.Data.lowest);
                    max = Math.Max(max, overlap.Data.highest);
                }
            }
            candleDataHandler.BaseYAxisHandler.SetYSingleRange(min, max);
            candleDataHandler.BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        private void InitOverlapParameters()
        {
            foreach (var overlap in _overlaps.Values.Where(o => !o.Hide && o.Visual != null))
            {
                var parameter = overlap.Visual.CandleParameter;
                FillCandleParameter(parameter, overlap.Data);
                var brush = Theme.SolidColorBrushes[overlap.BrushKey];
                var pen = new Pen(brush, 1);
                parameter.IsShowMinMax = false;
                parameter.body_rise_brush = parameter.body_fall_brush = brush;
                parameter.border_rise_pen = parameter.border_fall_pen = parameter.line_rise_pen = parameter.line_fall_pen = pen;
                parameter.rise_pen = parameter.fall_pen = parameter.line_pen = parameter.baseline_pen = pen;
                parameter.baseline_topline_pen = parameter.baseline_bottomline_pen = pen;
                parameter.area_fill_color = parameter.baseline_topfill_color = parameter.baseline_bottomfill_color = Colors.Transparent;
                parameter.baseline_postion = CandleConfig.BaselinePostion;
                parameter.linear_type = CandleConfig.LinearType;
                parameter.auto_line_width = CandleConfig.AutoLineWidth;
            }
        }
    }
}
