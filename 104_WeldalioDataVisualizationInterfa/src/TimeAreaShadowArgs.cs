/*
 * Event data for a time-range shading request. It carries a begin and end time, the period they
 * come from, a trade time fixed at construction, and flags for equality, line display, crossline
 * operation and resetting the cross time. Periods and PriceValue are set afterwards, and
 * PriceValue starts as NaN.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    public class TimeAreaShadowArgs : EventArgs
    {
        public List<Period> Periods { get; set; }
        public bool IsEnabeleCrosslineOperation { get; set; } = true;
        public double PriceValue { get; set; } = Double.NaN;
        public TimeAreaShadowArgs(DateTime beginTime, DateTime endTime, Period sourcePeriod, DateTime tradeTime,
            bool canEqual = false, bool isShowLine = true, bool isEnabeleCrosslineOperation = true)
        {
            BeginTime = beginTime;
            EndTime = endTime;
            SourcePeriod = sourcePeriod;
            CanEqual = canEqual;
            IsShowLine = isShowLine;
            TradeTime = tradeTime;
            IsEnabeleCrosslineOperation = isEnabeleCrosslineOperation;
        }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public Period SourcePeriod { get; set; }
        public bool CanEqual { get; set; }
        public bool IsShowLine { get; set; }
        /// <summary>
        /// Get-only, so only the constructor can set it.
        /// </summary>
        public DateTime TradeTime { get; }

        public bool IsResetCrossTime { get; set; } = false;
    }
}
