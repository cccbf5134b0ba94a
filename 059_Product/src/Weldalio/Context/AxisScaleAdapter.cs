/*
 * Turns a raw minimum and maximum into axis ticks by running an IntervalsAdjustSplitter. The
 * splitter's resulting range, interval, interval count and tick values are then copied into an
 * AxisScaleResult.
 */
using System.Linq;
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.UGC.Service;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context.DisplayScheme;

namespace Weldalio.Context
{
    class AxisScaleResult : IAxisScaleResult
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double BaseValue { get; set; }
        public double Interval { get; set; }
        public double IntervalCount { get; set; }
        public double[] TickValues { get; set; }
    }

    public class AxisScaleAdapter : IAxisScaleAdapter
    {
        /// <summary>
        /// The splitter is created fresh on each call, so no scaling state carries over between
        /// axes.
        /// </summary>
        public IAxisScaleResult GetAxisScale(double minValue, double maxValue, SplitParam param)
        {
            var spliter = new IntervalsAdjustSplitter();
            // With a null param, the splitter keeps its own default factors and interval table.
            if (param != null)
            {
                spliter.PreSplitFactor = param.PreSplitFactor;
                spliter.ExternFactor   = param.ExternFactor;
                spliter.IntervalTable  = param.IntervalTable;
            }
            spliter.Split(minValue, maxValue);

            // BaseValue is always the same as the adjusted MinValue. ToArray takes a snapshot of
            // the splitter's values.
            return new AxisScaleResult
            {
                MinValue      = spliter.MinValue,
                MaxValue      = spliter.MaxValue,
                Interval      = spliter.Interval,
                IntervalCount = spliter.IntervalCount,
                BaseValue     = spliter.MinValue,
                TickValues    = spliter.Values.ToArray()
            };
        }
    }
}
