using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using GalvoLin;
using GalvoLin.Charting;
using Range = GalvoLin.Range;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>What a YAxisHighLow range must hold besides the data's low and high.</summary>
    public enum BaseSource
    {
        /// <summary>The first value is the axis' base (bars and fills grow from it).</summary>
        First,
        /// <summary>Zero lies inside the range and is its base.</summary>
        Zero,
        /// <summary>As Zero, with a tenth of the span added beyond the data's far end.</summary>
        Zero_With_Space,
    }

    /// <summary>
    /// The values on an axis, read from the replies of the series packs mapped to it (the data
    /// analysis charts' pipelines): one value per point, or with Type
    /// set only that field of each point; bad numbers are left out.
    /// </summary>
    public static class AxisValues
    {
        public static List<double> Read(ChartContext context, ChartPack chart, ContinuousAxis axis, QuoteField type)
        {
            var values = new List<double>();
            foreach (var pack in chart.GetAssociateSeries(axis))
            {
                if (!context.Data.TryGetDataFromAggrate(pack, out SeriesReplyData reply) || reply.IsBad())
                    continue;
                reply.SyncRoot.EnterReadLock();
                try
                {
                    if (!(reply.GetType().GetProperty("Data")?.GetValue(reply) is IDictionary data))
                        continue;
                    foreach (var point in data.Values)
                    {
                        if (point is double value)
                            values.Add(value);
                        else if (point is IDictionary<QuoteField, double> fields)
                            values.AddRange(type == null ? fields.Values : fields.TryGetValue(type, out var field_value) ? new[] { field_value } : new double[0]);
                    }
                }
                finally
                {
                    reply.SyncRoot.ExitReadLock();
                }
            }
            values.RemoveAll(v => double.IsNaN(v) || double.IsInfinity(v));
            return values;
        }
    }

    /// <summary>
    /// An axis centred on zero: it runs from minus to plus the largest absolute value of its data
    /// (of the Type field only, when set), in SplitNum parts.
    /// </summary>
    public class YAxisSymmetry : Pipeline
    {
        public YAxisSymmetry(ContinuousAxis continuousAxis)
        {
            AxisY = continuousAxis ?? throw new ArgumentNullException(nameof(continuousAxis));
        }

        public ContinuousAxis AxisY { get; set; }

        public QuoteField Type { get; set; }

        public int SplitNum { get; set; } = 4;

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            var values = AxisValues.Read(context, Chart ?? context.Chart, AxisY, Type);
            if (values.Count > 0)
            {
                double max = values.Max(v => Math.Abs(v));
                context.OnReplot((axis, range, num) =>
                {
                    axis.SplitNum = num;
                    axis.Range = range;
                }, AxisY, new Range(-max, max, 0), SplitNum);
            }
            await next(context);
        }

        public override void Clear()
        {
        }
    }

    /// <summary>
    /// An axis from its data's low to its high (of the Type field only, when set), holding what
    /// the source asks: zero, zero with a tenth of the span as space beyond the far end,
    /// or the first value as the base.
    /// </summary>
    public class YAxisHighLow : Pipeline
    {
        public YAxisHighLow(ContinuousAxis continuousAxis, BaseSource source = BaseSource.Zero)
        {
            AxisY = continuousAxis ?? throw new ArgumentNullException(nameof(continuousAxis));
            Source = source;
        }

        public ContinuousAxis AxisY { get; set; }

        public BaseSource Source { get; set; }

        public QuoteField Type { get; set; }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            var values = AxisValues.Read(context, Chart ?? context.Chart, AxisY, Type);
            if (values.Count > 0)
            {
                double low = values.Min(), high = values.Max(), @base = values[0];
                if (Source != BaseSource.First)
                {
                    low = Math.Min(low, 0);
                    high = Math.Max(high, 0);
                    @base = 0;
                    if (Source == BaseSource.Zero_With_Space)
                    {
                        double space = (high - low) / 10;
                        if (high > 0) high += space;
                        if (low < 0) low -= space;
                    }
                }
                if (high == low)
                {
                    high += 1;
                    low -= 1;
                }
                context.OnReplot((axis, range) => axis.Range = range, AxisY, new Range(low, high, @base));
            }
            await next(context);
        }

        public override void Clear()
        {
        }
    }
}
