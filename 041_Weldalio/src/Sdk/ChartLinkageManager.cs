/*
 * Passes security, period, crosshair, time and time-range changes from one chart on to other
 * charts. Charts register in one of three lists, chosen by the linkage interface they implement. A
 * chart with no owning Window is not registered, and a chart added twice still has one entry. Each
 * Notify method first checks a switch in ChartConfigManager.ChartShowConfig.ChartLinkage, then
 * walks its list. For each visible chart it reads that chart's ChartLinkageRangeParam and applies
 * the change only when IsAllowLink, or IsAllowDiySecurityLink for securities, accepts the source
 * and target pair. Charts stay in the lists held by this single instance until they are removed.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 行情窗口图表联动分类，可以根据联动类型分类进行联动
    /// </summary>
    public partial class ChartLinkageManager
    {
        #region 单例模式

        private static ChartLinkageManager _instance;
        private static object _lock = new object();

        private ChartLinkageManager() { }

        /// <summary>
        /// The instance is built on the first call, and the check is repeated inside the lock so a
        /// caller that waited on the lock reuses the instance already built.
        /// </summary>
        public static ChartLinkageManager GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new ChartLinkageManager();
                    }
                }
            }
            return _instance;
        }

        #endregion

        public bool IsShortKeyChangingPeriod = false;

        /// <summary>
        /// 品种联动
        /// </summary>
        private List<IChartSecurityLinkage> SecurityLinkChartList = new List<IChartSecurityLinkage>();
        /// <summary>
        /// 周期联动
        /// </summary>
        private List<IChartPeriodLinkage> PeriodLinkChartDic = new List<IChartPeriodLinkage>();
        /// <summary>
        /// 时间联动
        /// </summary>
        private List<IChartTimeLinkage> TimeLinkChartDic = new List<IChartTimeLinkage>();


        /// <summary>
        /// 添加品种联动图表
        /// </summary>
        /// <param name="chart"></param>
        public void AddSecurityLinkChart(IChartSecurityLinkage chart)
        {
            // A chart not yet attached to a Window is ignored here, so it has to be added again
            // once it is hosted in a window, or it will never receive security changes.
            Window owner = Window.GetWindow(chart as DependencyObject);
            if (owner == null) return;

            if (!SecurityLinkChartList.Contains(chart))
            {
                SecurityLinkChartList.Add(chart);
            }
        }

        /// <summary>
        /// 移除品种联动图表
        /// </summary>
        /// <param name="chart"></param>
        public void RemoveSecurityLinkChart(IChartSecurityLinkage chart)
        {
            // Removing a chart that was never added does nothing.
            SecurityLinkChartList.Remove(chart);
        }

        /// <summary>
        /// 添加周期联动图表
        /// </summary>
        /// <param name="chart"></param>
        public void AddPeriodLinkChart(IChartPeriodLinkage chart)
        {
            // The same owner-window check and duplicate check as security registration apply here.
            Window owner = Window.GetWindow(chart as DependencyObject);
            if (owner == null) return;

            if (!PeriodLinkChartDic.Contains(chart))
            {
                PeriodLinkChartDic.Add(chart);
            }
        }

        /// <summary>
        /// 移除周期联动图表
        /// </summary>
        /// <param name="chart"></param>
        public void RemovePeriodLinkChart(IChartPeriodLinkage chart)
        {
            PeriodLinkChartDic.Remove(chart);
        }

        /// <summary>
        /// 添加时间联动图表
        /// </summary>
        /// <param name="chart"></param>
        public void AddTimeLinkChart(IChartTimeLinkage chart)
        {
            // A chart registered here receives crosshair, time, time-range and clear-shadow
            // notifications.
            Window owner = Window.GetWindow(chart as DependencyObject);
            if (owner == null) return;

            if (!TimeLinkChartDic.Contains(chart))
            {
                TimeLinkChartDic.Add(chart);
            }
        }

        /// <summary>
        /// 移除时间联动图表
        /// </summary>
        /// <param name="chart"></param>
        public void RemoveTimeLinkChart(IChartTimeLinkage chart)
        {
            TimeLinkChartDic.Remove(chart);
        }

        /// <summary>
        /// 判断是否允许联动
        /// </summary>
        /// <param name="sourceRange">区域标识</param>
        /// <param name="targetRange"></param>
        bool IsAllowLink(ChartLinkageRangeParam sourceRange, ChartLinkageRangeParam targetRange)
        {
            // Day-period and minute-period groups link only to the same group type in the same
            // owner window, and never use the configured link range. For example, a DayPeriod
            // source with a DayPeriod target in the same window gives true, and with a
            // MinutePeriod target gives false.
            if (sourceRange.ChartGroupType == ChartGroupBusType.DayPeriod || sourceRange.ChartGroupType == ChartGroupBusType.MinutePeriod)
            {
                if ((sourceRange.ChartGroupType == ChartGroupBusType.DayPeriod && targetRange.ChartGroupType == ChartGroupBusType.DayPeriod) ||
                        sourceRange.ChartGroupType == ChartGroupBusType.MinutePeriod && targetRange.ChartGroupType == ChartGroupBusType.MinutePeriod)
                {
                    if (sourceRange.OwnerWindowHash == targetRange.OwnerWindowHash)
                    {
                        return true;
                    }
                }
                return false;
            }
            else if (targetRange.ChartGroupType == ChartGroupBusType.DayPeriod || targetRange.ChartGroupType == ChartGroupBusType.MinutePeriod)
            {
                // A source of any other group type never links into a day-period or minute-period
                // chart.
                return false;
            }
            // Two charts in the same candle chart group are refused. A hash of -1 on either side
            // counts as ungrouped and lets this check pass.
            if (sourceRange.CandleChartGroupHash != -1 &&
                targetRange.CandleChartGroupHash != -1 &&
                targetRange.CandleChartGroupHash == sourceRange.CandleChartGroupHash)
            {
                return false;
            }

            // Diy sources use DiyPageLinkRange and all other sources use QuotationPageLinkRange. A
            // value of 2 links anywhere, 1 only within the same owner window, and 0 within the
            // same window and the same non-empty DiyGroup. Any other value falls through to false.
            int linkRange = sourceRange.ChartGroupType == ChartGroupBusType.Diy ? ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange : ChartConfigManager.ChartShowConfig.ChartLinkage.QuotationPageLinkRange;
            if (linkRange == 2)
            {//全部窗口
                return true;
            }
            else if (linkRange == 1)
            {//同一窗口
                if (sourceRange.OwnerWindowHash == targetRange.OwnerWindowHash)
                {
                    return true;
                }
            }
            else if (linkRange == 0)
            {//同一组
                // An empty DiyGroup never matches, even when the target's DiyGroup is also empty.
                if (sourceRange.OwnerWindowHash == targetRange.OwnerWindowHash &&
                    !string.IsNullOrEmpty(sourceRange.DiyGroup) &&
                    sourceRange.DiyGroup == targetRange.DiyGroup)
                {//主窗口中只有区域组0
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// This is used for security linkage only while the global security switch is off. Both
        /// charts must be Diy, share an owner window and a non-empty DiyGroup, and must not be in
        /// the same candle chart group, where -1 on either side counts as ungrouped.
        /// </summary>
        bool IsAllowDiySecurityLink(ChartLinkageRangeParam sourceRange, ChartLinkageRangeParam targetRange)
        {
            if (sourceRange.ChartGroupType != ChartGroupBusType.Diy ||
                targetRange.ChartGroupType != ChartGroupBusType.Diy)
            {
                return false;
            }
            bool group = sourceRange.CandleChartGroupHash == -1 ||
                targetRange.CandleChartGroupHash == -1 ||
                targetRange.CandleChartGroupHash != sourceRange.CandleChartGroupHash;

            if (sourceRange.OwnerWindowHash == targetRange.OwnerWindowHash &&
                group &&
                !string.IsNullOrEmpty(sourceRange.DiyGroup) &&
                sourceRange.DiyGroup == targetRange.DiyGroup)
            {
                //主窗口中只有区域组0
                return true;
            }
            return false;
        }
        public void NotifySecurityLinkage(ChartLinkageRangeParam rangeParam, Core.Security security)
        {
            // Security changes coming from day-period or minute-period charts are never sent to
            // other charts.
            if (rangeParam.ChartGroupType == ChartGroupBusType.MinutePeriod || rangeParam.ChartGroupType == ChartGroupBusType.DayPeriod)
            {//IPO窗口不增加信号
                return;
            }
            // With the global switch off, only Diy sources go on, and each target is then filtered
            // by IsAllowDiySecurityLink instead of IsAllowLink.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsSecurityLink && rangeParam.ChartGroupType != ChartGroupBusType.Diy)
            {
                return;
            }
            foreach (var action in SecurityLinkChartList)
            {
                if ((action as UIElement).IsVisible)
                {
                    bool isGlobalSetting = ChartConfigManager.ChartShowConfig.ChartLinkage.IsSecurityLink;
                    var paramRange = action.GetLinkageRangeParam();

                    // The global switch decides which rule applies. When it is on, Diy sources
                    // also follow IsAllowLink with DiyPageLinkRange.
                    if ((isGlobalSetting && IsAllowLink(rangeParam, paramRange))
                        || (!isGlobalSetting && IsAllowDiySecurityLink(rangeParam, paramRange)))
                    {
                        action.SetSecurityLink(rangeParam, security);
                    }
                }
            }
        }

        public void NotifyPeriodLinkage(ChartLinkageRangeParam rangeParam, Core.Period period)
        {
            if (rangeParam.ChartGroupType == ChartGroupBusType.MinutePeriod || rangeParam.ChartGroupType == ChartGroupBusType.DayPeriod)
            {//IPO窗口不增加信号
                return;
            }
            // Period linkage has no Diy fallback. When IsPeriodLink is off, nothing is sent, even
            // from Diy sources.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsPeriodLink)
            {
                return;
            }


            foreach (var action in PeriodLinkChartDic)
            {
                // Hidden charts are skipped, so they keep their old period until a later change
                // reaches them while visible.
                if ((action as UIElement).IsVisible && IsAllowLink(rangeParam, action.GetLinkageRangeParam()))
                {
                    action.SetPeriodLink(rangeParam, period);
                }
            }
        }

        public void NotifyCrossLineLinkage(ChartLinkageRangeParam rangeParam, TimeLinkageParam timeLinkageParam)
        {
            // Unlike security and period changes, sources from day-period or minute-period groups
            // are not rejected here. IsAllowLink decides, so such a source can reach only charts
            // of the same group type in the same window.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsCrossLineLink)
            {
                return;
            }


            foreach (var action in TimeLinkChartDic)
            {
                if ((action as UIElement).IsVisible)
                {
                    ChartLinkageRangeParam param = action.GetLinkageRangeParam();
                    // A target that reports ChartGroupBusType.Unknown is skipped, even when
                    // IsAllowLink would accept it.
                    if (param.ChartGroupType != ChartGroupBusType.Unknown && IsAllowLink(rangeParam, param))
                    {
                        action.SetCrossLineLink(timeLinkageParam);
                    }
                }
            }
        }
        public void NotifyTimeLinkage(ChartLinkageRangeParam rangeParam, TimeLinkageParam timeLinkageParam)
        {
            // This follows the same filtering as crosshair linkage but is governed by IsTimeLink
            // and calls SetTimeLink.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeLink)
            {
                return;
            }


            foreach (var action in TimeLinkChartDic)
            {
                if ((action as UIElement).IsVisible)
                {
                    ChartLinkageRangeParam param = action.GetLinkageRangeParam();
                    if (param.ChartGroupType != ChartGroupBusType.Unknown && IsAllowLink(rangeParam, param))
                    {
                        action.SetTimeLink(timeLinkageParam);
                    }
                }
            }
        }
        public void NotifyTimeRangeLinkage(ChartLinkageRangeParam rangeParam, TimeLinkageParam timeLinkageParam)
        {
            // This follows the same filtering as crosshair linkage but is governed by
            // IsTimeRangeLink and calls SetTimeRangeLink.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeRangeLink)
            {
                return;
            }


            foreach (var action in TimeLinkChartDic)
            {
                if ((action as UIElement).IsVisible)
                {
                    ChartLinkageRangeParam param = action.GetLinkageRangeParam();
                    if (param.ChartGroupType != ChartGroupBusType.Unknown && IsAllowLink(rangeParam, param))
                    {
                        action.SetTimeRangeLink(timeLinkageParam);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the located-time shadow on every visible time-linked chart, with no range filter
        /// (063's LocateCandleTimeShadow, when its own shadow is cleared).
        /// </summary>
        public void NotifyClearLocateCandleTimeShadow()
        {
            // No linkage switch is checked here, and Unknown group types are not skipped, so the
            // clear reaches every visible chart registered for time linkage.
            foreach (var action in TimeLinkChartDic)
            {
                if ((action as UIElement).IsVisible)
                {
                    action.ClearLocateCandleTimeShadow();
                }
            }
        }
    }
}
