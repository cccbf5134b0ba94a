/*
 * Turns a raw min/max range into axis scale data. Each call builds a fresh
 * IntervalsAdjustSplitter, copies any split options from param, runs Split once, then copies the
 * splitter's bounds, interval, count and tick values into a new AxisScaleResult, with BaseValue
 * set to the adjusted minimum.
 */
using System;

using Weldalio.Context;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    internal class AxisScaleAdapter : Singleton<AxisScaleAdapter>, IAxisScaleAdapter
    {
        public IAxisScaleResult GetAxisScale(double minValue, double maxValue, SplitParam param)
        {
            IntervalsAdjustSplitter splitter = new IntervalsAdjustSplitter();

            // A null param keeps the splitter's defaults.
            if (param != null)
            {
                splitter.PreSplitFactor = param.PreSplitFactor;
                splitter.ExternFactor = param.ExternFactor;
                splitter.IntervalTable = param.IntervalTable;
            }

            splitter.Split(minValue, maxValue);

            return new AxisScaleResult()
            {
                MinValue = splitter.MinValue,
                MaxValue = splitter.MaxValue,
                Interval = splitter.Interval,
                IntervalCount = splitter.IntervalCount,
                BaseValue = splitter.MinValue,
                TickValues = splitter.Values.ToArray()
            };
        }
    }
}
