/*
 * Pipeline step that computes a Y range for one continuous axis from the data of the series bound
 * to it, queues that range for replot, then calls the next step. For single-reply data the range
 * is symmetric about zero, from the largest absolute value or from DefaultMax when that is set.
 * For multi-sorted data it checks each enabled visual mapped to this axis whose type is a quote
 * field. For the current-balance field it centres the range on the pre-balance value; for other
 * fields it widens a range symmetric about zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using GalvoLin;
using GalvoLin.Charting;
using Range = GalvoLin.Range;

namespace Weldalio.Widgets.Analysis.Piplines
{
    //对称Y轴 
    public class YAxisSymmetry<T>:Pipeline
    {
        public int SplitNum { get; set; } = 4;
        public YAxisSymmetry(ContinuousAxis continuousAxis)
        {
            AxisY = continuousAxis ?? throw new ArgumentNullException();
        }

        public ContinuousAxis AxisY { get; set; }

        public double DefaultMax = double.NaN;
        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            var series = context.Chart.GetAssociateSeries(AxisY);
            if (AxisY is not {} cAxis)
            {
                await next(context);
                return;
            }

            // These are shared by every series in the loop, so each series starts from the values
            // left by the ones before it.
            double max = 0;
            double mid = 0;
            double min = 0;
            foreach (var packBase in series)
            {
                if (context.Data.TryGetDataFromAggrate(packBase, out SingleReplyData<T> p))
                {
                    // The values are copied to a list while the read lock is held, so min and max
                    // are computed after it is released.
                    p.SyncRoot.EnterReadLock();
                    var vs = p.Data.Select(it => it.Value).ToList();
                    p.SyncRoot.ExitReadLock();
                    if (vs.Count > 0)
                    {
                        if (double.IsNaN(DefaultMax))
                        {
                            var m = vs.Min();
                            var x = vs.Max();
                            // Example: values from -3 to 2 give a largest absolute value of 3, so
                            // the range becomes -3 to 3 unless an earlier series already set a
                            // larger max.
                            if (Math.Max(Math.Abs(m), Math.Abs(x)) > max) max = Math.Max(Math.Abs(m), Math.Abs(x));
                        }
                        else
                        {
                            max = DefaultMax;
                        }

                        // One replot callback is queued per single-reply series that has data, and
                        // each captures the max reached at that point.
                        context.OnReplot((axisy, range, num) =>
                        {
                            axisy.SplitNum = num;
                            cAxis.Range = range;
                        }, cAxis, new Range(-max, max),SplitNum);
                    }
                }
                else
                {
                    if (context.Data.TryGetDataFromAggrate(packBase, out MultiSortedReplyData<T> m1))
                    {
                        if (m1 != null && !m1.IsBad())
                        {
                            m1.SyncRoot.EnterReadLock();
                            var dict = m1.Data?.ToDictionary(it => it.Key, it => it.Value);
                            m1.SyncRoot.ExitReadLock();
                            foreach (var seriesVisual in packBase.SeriesVisuals)
                            {
                                if (dict is {Count: > 0} && seriesVisual.IsVisualEnable)
                                {
                                    // Skips the visual when the assembly is not a ChartAssembly or
                                    // when the visual maps to a different Y axis.
                                    if (Chart.ChartVisual.Assembly is not ChartAssembly a ||
                                        a.GetMappingAxisY(seriesVisual.Id) != AxisY)
                                        continue;
                                    switch (seriesVisual.SeriesType)
                                    {
                                        case QuoteField field:
                                        {
                                            // The pre-balance field gets no range of its own; it
                                            // only supplies the centre for the current-balance
                                            // field.
                                            if (field.Equals(QuoteFields.TradePreBalance)) continue;
                                            var vs = dict.Values.Select(it => it.GetValueOrDefault(field));
                                            var x = vs.Max();
                                            var n = vs.Min();
                                            if (field.Equals(QuoteFields.TradeCurrentBalance))
                                            {
                                                var sop = dict.Values.FirstOrDefault();
                                                var p2 = sop?.GetValueOrDefault(QuoteFields.TradePreBalance);
                                                if (p2 != null) mid = (double)p2;
                                                // Example: with a centre of 100 and values from 90
                                                // to 130, area is max(30, 10) = 30, so the range is
                                                // 70 to 130.
                                                var area = Math.Max(Math.Abs(x - mid), Math.Abs(mid - n));
                                                max = mid + area;
                                                min = mid - area;
                                            }
                                            else
                                            {
                                                // Other fields only widen a zero-centred range, and
                                                // only when their largest absolute value exceeds the
                                                // current max.
                                                if (Math.Max(Math.Abs(n), Math.Abs(x)) > max)
                                                {
                                                    max = Math.Max(Math.Abs(n), Math.Abs(x));
                                                    min = -max;
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }

                            // Queued once per multi-sorted series, after all of its visuals are
                            // scanned; mid is passed as the third value of the range.
                            context.OnReplot((axisy, range) =>
                            {
                                cAxis.Range = range;
                            }, cAxis, new Range(min, max,mid));
                        }
                    }
                }
               
            }
            
            await next(context);
        }

        public override void Clear()
        {
        }
    }
}
