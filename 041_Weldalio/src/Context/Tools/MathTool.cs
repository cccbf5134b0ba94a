/*
 * A singleton that builds interval splitter objects and forwards integer and range checks to SDK
 * helpers. Both factory methods create a new splitter on every call, set only from the arguments,
 * so no splitter is shared between callers.
 */
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class MathTool : Singleton<MathTool>, IMathTool
    {
        public IIntervalsAdjustSplitter CreateIIntervalsAdjustSplitter(int preSplitFactor, double externFactor, double[] customIntervals)
        {
            IntervalsAdjustSplitter ret = new IntervalsAdjustSplitter { PreSplitFactor = preSplitFactor, ExternFactor = externFactor };
            // Only a non-null, non-empty array is assigned. For null or a zero-length array,
            // IntervalTable stays as the splitter sets it.
            if (customIntervals != null && customIntervals.Length > 0)
                ret.IntervalTable = customIntervals;
            return ret;
        }

        public IIntervalsAdjustSplitter2 CreateIIntervalsAdjustSplitter2(double lowerBound, double upperBound, bool isSymmetry)
        {
            return new IntervalsAdjustSplitter2 { LowerBound = lowerBound, UpperBound = upperBound, IsSymmetry = isSymmetry };
        }

        public int GetGreatestCommonDivisor(int a, int b)
        {
            return Weldalio.Sdk.CommonHelpers.GetGreatestCommonDivisor(a, b);
        }

        public int GetLeastCommonMultiple(int a, int b)
        {
            return Weldalio.Sdk.CommonHelpers.GetLeastCommonMultiple(a, b);
        }

        public bool IsOutRange(double value, double limitUp, double limitDown)
        {
            // The arguments keep the same order, value, limitUp, limitDown, when passed to
            // Helpers.IsLimitUpOrLimitDown.
            return Helpers.IsLimitUpOrLimitDown(value, limitUp, limitDown);
        }
    }
}
