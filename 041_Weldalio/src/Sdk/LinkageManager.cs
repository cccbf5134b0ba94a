/*
 * Keeps one process-wide registry of chart and widget linkage targets and passes linkage events to
 * them. Charts register through the Add methods only once they sit inside a window, widgets
 * register with no such check, and every list ignores a duplicate add. The chart Notify methods
 * skip targets that are not visible, and they check the source's range against each target through
 * IsAllowLink before calling the target's setter. Most of them are first gated by a switch in
 * ChartConfigManager's linkage settings. Account and product-class widgets are checked by
 * IsAllowDiyWidgetLink instead, and hidden ones get the container setter rather than being
 * skipped. Security, account and product-class values raised in an over-screen group are also
 * stored per group name, and security changes are handed to SecurityLinkExecute to choose the
 * targets.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Singleton: the private constructor leaves GetInstance as the only way to obtain the shared
    /// registry.
    /// </summary>
    public class LinkageManager
    {
        private static LinkageManager _instance;
        /// <summary>
        /// Guards first-time creation of _instance in GetInstance.
        /// </summary>
        private static object _lock = new object();

        public bool IsShortKeyChangingPeriod = false;
        /// <summary>
        /// Charts that take part in security linkage. NotifySecurityLinkage narrows this list to
        /// visible UIElements before passing it on.
        /// </summary>
        public List<IChartSecurityLinkage> SecurityLinkChartList = new List<IChartSecurityLinkage>();
        private List<IChartPeriodLinkage> PeriodLinkChartDic = new List<IChartPeriodLinkage>();
        /// <summary>
        /// Candle charts shared by the cross-line, time, time-range and locate-candle
        /// notifications.
        /// </summary>
        private List<IChartTimeLinkage> CandleChartLinkDic = new List<IChartTimeLinkage>();
        private List<IMultiAccountLinkage> AccountLinkWidgetList = new List<IMultiAccountLinkage>();
        private List<IProductClassLinkage> ProductClassLinkWidgetList = new List<IProductClassLinkage>();
        private List<IOptionKindMonthLinkage> OptionLinkWidgetList = new List<IOptionKindMonthLinkage>();

        /// <summary>
        /// Latest security published by each over-screen group, keyed by DiyGroupName; a later
        /// change for the same group overwrites it.
        /// </summary>
        public Dictionary<string, Security> GroupSecurityDic = new Dictionary<string, Security>();
        /// <summary>
        /// Latest broker account and trade group ID per over-screen group name, written by
        /// NotifyAccountLinkage.
        /// </summary>
        public Dictionary<string, Tuple<BrokerAccount, string>> GroupTradeAccountDic = new Dictionary<string, Tuple<BrokerAccount, string>>();
        /// <summary>
        /// Latest product class per over-screen group name, written by NotifyProductClassLinkage.
        /// </summary>
        public Dictionary<string, ProductClass> GroupProductClassDic = new Dictionary<string, ProductClass>();

        private LinkageManager() { }

        public static LinkageManager GetInstance()
        {
            // The unlocked check avoids taking the lock once the instance exists. The second check
            // inside the lock stops two threads that both saw null from each creating their own
            // instance.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new LinkageManager();
                    }
                }
            }
            return _instance;
        }

        public void AddSecurityLinkChart(IChartSecurityLinkage chart)
        {
            // A chart not yet hosted in a window is silently not registered, so it must be added
            // after it has been placed in a window.
            var mainWindow = Window.GetWindow(chart as DependencyObject);
            if (mainWindow == null)
            {
                return;
            }
            if (!SecurityLinkChartList.Contains(chart))
            {
                SecurityLinkChartList.Add(chart);
            }
        }

        public void RemoveSecurityLinkChart(IChartSecurityLinkage chart)
        {
            // List.Remove does nothing when the chart was never added, so removing twice is
            // harmless.
            SecurityLinkChartList.Remove(chart);
        }

        public void AddPeriodLinkChart(IChartPeriodLinkage chart)
        {
            var mainWindow = Window.GetWindow(chart as DependencyObject);
            if (mainWindow == null)
            {
                return;
            }
            if (!PeriodLinkChartDic.Contains(chart))
            {
                PeriodLinkChartDic.Add(chart);
            }
        }

        public void RemovePeriodLinkChart(IChartPeriodLinkage chart)
        {
            PeriodLinkChartDic.Remove(chart);
        }

        public void AddTimeLinkChart(IChartTimeLinkage chart)
        {
            var mainWindow = Window.GetWindow(chart as DependencyObject);
            if (mainWindow == null)
            {
                return;
            }
            if (!CandleChartLinkDic.Contains(chart))
            {
                CandleChartLinkDic.Add(chart);
            }
        }

        public void RemoveTimeLinkChart(IChartTimeLinkage chart)
        {
            CandleChartLinkDic.Remove(chart);
        }

        public void AddAccountLinkWidget(IMultiAccountLinkage widget)
        {
            // Unlike the chart lists, widgets are accepted here without checking for a host
            // window.
            if (!AccountLinkWidgetList.Contains(widget))
            {
                AccountLinkWidgetList.Add(widget);
            }
        }

        public void RemoveAccountLinkWidget(IMultiAccountLinkage widget)
        {
            AccountLinkWidgetList.Remove(widget);
        }

        public void AddProductClassLinkWidget(IProductClassLinkage widget)
        {
            if (!ProductClassLinkWidgetList.Contains(widget))
            {
                ProductClassLinkWidgetList.Add(widget);
            }
        }

        public void RemoveProductClassLinkWidget(IProductClassLinkage widget)
        {
            ProductClassLinkWidgetList.Remove(widget);
        }

        public void AddOptionMonthLinkWidget(IOptionKindMonthLinkage widget)
        {
            if (!OptionLinkWidgetList.Contains(widget))
            {
                OptionLinkWidgetList.Add(widget);
            }
        }

        public void RemoveOptionMonthLinkWidget(IOptionKindMonthLinkage widget)
        {
            OptionLinkWidgetList.Remove(widget);
        }

        /// <summary>
        /// 是否能连接
        /// </summary>
        /// <param name="sourceRange"></param>
        /// <param name="targetRange"></param>
        /// <returns></returns>
        private bool IsAllowLink(ChartLinkageRangeParam sourceRange, ChartLinkageRangeParam targetRange)
        {
            // A DIYGroup source may reach a target only if both share the same
            // MultiScreenWindowID. A DIYGroup target is refused from any other kind of source.
            if (sourceRange.ChartGroupType == ChartGroupBusType.DIYGroup)
            {
                if ((sourceRange.ChartGroupType == ChartGroupBusType.NoDIYAreaInMultiStock && targetRange.ChartGroupType == ChartGroupBusType.NoDIYAreaInMultiStock || sourceRange.ChartGroupType == ChartGroupBusType.DIYGroup && targetRange.ChartGroupType == ChartGroupBusType.DIYGroup) && ((DiyGroupLinkageParam)sourceRange).MultiScreenWindowID == ((DiyGroupLinkageParam)targetRange).MultiScreenWindowID)
                {
                    return true;
                }
                return false;
            }
            else if (targetRange.ChartGroupType == ChartGroupBusType.DIYGroup)
            {
                return false;
            }

            // Two charts with the same CandleChartGroupHash are never linked to each other; a hash
            // of -1 on either side skips this test.
            if (sourceRange.CandleChartGroupHash != -1 && targetRange.CandleChartGroupHash != -1 && targetRange.CandleChartGroupHash == sourceRange.CandleChartGroupHash)
            {
                return false;
            }

            // The link range comes from the source's page type: DIY page, multi-stock page, or the
            // quotation page for any other type.
            var linkRange = 0;
            if (sourceRange.ChartGroupType == ChartGroupBusType.NoDIYAreaInDIYPage)
            {
                linkRange = ChartConfigManager.ChartShowConfig.ChartLinkage.DiyPageLinkRange;
            }
            else if (sourceRange.ChartGroupType == ChartGroupBusType.NoDIYAreaInMultiStock)
            {
                linkRange = ChartConfigManager.ChartShowConfig.ChartLinkage.MultiStockPageLinkRange;
            }
            else
            {
                linkRange = ChartConfigManager.ChartShowConfig.ChartLinkage.QuotationPageLinkRange;
            }

            // Range 0 links by DIY group only. Any target in a flexible group is accepted. A
            // non-empty source group reaches targets with the same group name on the same DIY
            // page, or on any page when that group is an over-screen group.
            if (linkRange == 0)
            {
                if (DiyGroup.IsFlexibleGroup(((DiyGroupLinkageParam)targetRange).DiyGroupName))
                {
                    return true;
                }

                if (!DiyGroup.IsEmptyGroup(((DiyGroupLinkageParam)sourceRange).DiyGroupName))
                {
                    // 需要判断源和目标ChartGroup是否在同一页，超屏情况另外判断，主要是主图区域
                    if (((DiyGroupLinkageParam)sourceRange).DiyPageHashCode == ((DiyGroupLinkageParam)targetRange).DiyPageHashCode && ((DiyGroupLinkageParam)sourceRange).DiyGroupName.Equals(((DiyGroupLinkageParam)targetRange).DiyGroupName))
                    {
                        return true;
                    }

                    if (DiyGroup.IsOverScreenGroup(((DiyGroupLinkageParam)sourceRange).DiyGroupName) && ((DiyGroupLinkageParam)sourceRange).DiyGroupName.Equals(((DiyGroupLinkageParam)targetRange).DiyGroupName))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Ranges 1 and 2 apply only when both sides are main chart groups. Range 2 links
                // across all windows, and range 1 links only within the same MultiScreenWindowID.
                // For example, with range 1, source window "A" and target window "A" returns true,
                // while "A" and "B" falls through to false, as does any other range value.
                if (sourceRange.WidgetKey != WidgetKeys.MainChartGroup || targetRange.WidgetKey != WidgetKeys.MainChartGroup)
                {
                    return false;
                }

                //同屏
                if (linkRange == 2)
                {
                    return true;
                }
                else if (linkRange == 1)
                {
                    if (((DiyGroupLinkageParam)sourceRange).MultiScreenWindowID == ((DiyGroupLinkageParam)targetRange).MultiScreenWindowID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Group rule for DIY widgets such as accounts, product classes and option months. A target
        /// in a flexible group or in the same container always links. A source with an empty group
        /// links nowhere else. Otherwise group names must match, on the same page or, across pages,
        /// only for over-screen groups.
        /// </summary>
        private bool IsAllowDiyWidgetLink(DiyGroupLinkageParam sourceRange, DiyGroupLinkageParam targetRange)
        {
            // A target whose parameter equals the source's own is refused, so the widget that
            // raised the change is not set again.
            if (sourceRange == targetRange)
            {
                return false;
            }

            if (DiyGroup.IsFlexibleGroup(targetRange.DiyGroupName) || (sourceRange.DiyContainerHashCode == targetRange.DiyContainerHashCode))
            {
                return true;
            }

            if (DiyGroup.IsEmptyGroup(sourceRange.DiyGroupName))
            {
                return false;
            }

            //同屏
            if (sourceRange.DiyPageHashCode == targetRange.DiyPageHashCode)
            {
                if (sourceRange.DiyGroupName == targetRange.DiyGroupName)
                {
                    return true;
                }
            }
            else
            {
                if (sourceRange.DiyGroupName == targetRange.DiyGroupName && DiyGroup.IsOverScreenGroup(sourceRange.DiyGroupName))
                {
                    //超屏
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Stores the account for an over-screen group, then pushes it to every registered account
        /// widget that IsAllowDiyWidgetLink accepts.
        /// </summary>
        public void NotifyAccountLinkage(AccountLinkageParam param)
        {

            if (DiyGroup.IsOverScreenGroup(param.DiyGroupName))
            {
                //设置超屏组账号
                if (!GroupTradeAccountDic.ContainsKey(param.DiyGroupName))
                {
                    GroupTradeAccountDic.Add(param.DiyGroupName, new Tuple<BrokerAccount, string>(param.BrokerAccount, param.TradeGroupID));
                }
                else
                {
                    GroupTradeAccountDic[param.DiyGroupName] = new Tuple<BrokerAccount, string>(param.BrokerAccount, param.TradeGroupID);
                }
            }

            foreach (var widget in AccountLinkWidgetList)
            {
                UIElement element = widget as UIElement;
                var widgetLinkParam = widget.AccountLinkageParam;
                if (!IsAllowDiyWidgetLink(param, widgetLinkParam))
                {
                    continue;
                };
                // Hidden widgets are not skipped: visible ones apply the account through
                // SetTradeAccount, and hidden ones through SetContainerAccount.
                if (element.IsVisible)
                {
                    widget.SetTradeAccount(param.BrokerAccount, param.TradeGroupID);
                }
                else
                {
                    widget.SetContainerAccount(param.BrokerAccount, param.TradeGroupID);
                }
            }
        }

        /// <summary>
        /// Same flow as NotifyAccountLinkage: store the product class for an over-screen group,
        /// then update each accepted widget, using SetProductClass when visible and
        /// SetContainerProductClass when hidden.
        /// </summary>
        public void NotifyProductClassLinkage(ProductClassLinkageParam param)
        {
            ProductClass productClass = param.ProductClass;
            if (DiyGroup.IsOverScreenGroup(param.DiyGroupName))
            {
                //设置超屏组产品类别
                if (!GroupProductClassDic.ContainsKey(param.DiyGroupName))
                {
                    GroupProductClassDic.Add(param.DiyGroupName, productClass);
                }
                else
                {
                    GroupProductClassDic[param.DiyGroupName] = productClass;
                }
            }

            foreach (var widget in ProductClassLinkWidgetList)
            {
                UIElement element = widget as UIElement;
                if (!IsAllowDiyWidgetLink(param, widget.ProductLinkageParam))
                {
                    continue;
                }
                if (element.IsVisible)
                {
                    widget.SetProductClass(param.ProductClass);
                }
                else
                {
                    widget.SetContainerProductClass(param.ProductClass);
                }
            }
        }

        /// <summary>
        /// No config switch and no per-group store. A widget is considered only if it is visible or
        /// shares the source's DiyContainerHashCode.
        /// </summary>
        public void NotifyOptionMonthLinkage(OptionKindMonthLinkageParam param)
        {
            foreach (var widget in OptionLinkWidgetList)
            {
                var element = widget as UIElement;
                var widgetLinkParam = widget.OptionLinkageParam;
                if (!(element.IsVisible || param.DiyContainerHashCode == widgetLinkParam.DiyContainerHashCode))
                {
                    continue;
                }

                if (IsAllowDiyWidgetLink(param, widget.OptionLinkageParam))
                {
                    // The setter is called only when the selected security or the display text
                    // differs, so a widget already showing this choice is left alone.
                    if (!param.SelectedSecurity.Equals(widget.OptionLinkageParam.SelectedSecurity) || param.DisplayText != widget.OptionLinkageParam.DisplayText)
                    {
                        widget.SetOptionKindMonth(param.MarketName, param.OptionKindName, param.DisplayText, param.ExtraText, param.SelectedSecurity);
                    }
                }
            }
        }

        /// <summary>
        /// 通知品种改变关联
        /// </summary>
        /// <param name="rangeParam"></param>
        /// <param name="security"></param>
        public void NotifySecurityLinkage(ChartLinkageRangeParam rangeParam, Weldalio.Core.Security security)
        {
            //保持超屏组品种,超屏组考虑到打开新页面展示同组的品种
            if (DiyGroup.IsOverScreenGroup(rangeParam.DiyGroupName))
            {
                if (!GroupSecurityDic.ContainsKey(rangeParam.DiyGroupName))
                {
                    GroupSecurityDic.Add(rangeParam.DiyGroupName, security);
                }
                else
                {
                    GroupSecurityDic[rangeParam.DiyGroupName] = security;
                }
            }

            // DIYGroup and multi-stock sources stop once the over-screen record is kept; this
            // method does not pass their security to other charts.
            if (rangeParam.ChartGroupType == ChartGroupBusType.DIYGroup || rangeParam.ChartGroupType == ChartGroupBusType.NoDIYAreaInMultiStock)
            {
                return;
            }
            // With global security linkage off, only sources from a non-DIY area on a DIY page go
            // on. SetWidgetLink then reaches them through their DIY group alone.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsSecurityLink && rangeParam.ChartGroupType != ChartGroupBusType.NoDIYAreaInDIYPage)
            {
                return;
            }
            // Deferred query: it is re-evaluated each time SetWidgetLink enumerates it, so
            // visibility is read at that moment.
            var chartLinkageCharts = SecurityLinkChartList.Where(item =>
            {
                var element = item as UIElement;
                return element != null && element.IsVisible;
            });
            SecurityLinkExecute.GetInstance().SetWidgetLink(rangeParam, security, chartLinkageCharts);
        }

        /// <summary>
        /// 通知周期div改变关联
        /// </summary>
        /// <param name="rangeParam"></param>
        /// <param name="period"></param>
        public void NotifyPeriodLinkage(ChartLinkageRangeParam rangeParam, Period period)
        {
            // Period changes from a DIYGroup source are never passed on.
            if (rangeParam.ChartGroupType == ChartGroupBusType.DIYGroup)
            {
                return;
            }

            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsPeriodLink)
            {
                return;
            }

            foreach (var chart in PeriodLinkChartDic)
            {
                var element = chart as UIElement;
                var isLinkPeriod = ChartConfigManager.ChartShowConfig.ChartLinkage.IsPeriodLink;

                var chartRangeParam = chart.GetLinkageRangeParam();

                if (!element.IsVisible)
                {
                    continue;
                }

                // The target receives the source range along with the new period.
                if (isLinkPeriod && IsAllowLink(rangeParam, chartRangeParam))
                {
                    chart.SetPeriodLink(rangeParam, period);
                }
            }
        }

        /// <summary>
        /// 十字线关联
        /// </summary>
        /// <param name="timeLinkageParam"></param>
        public void NotifyCrossLineLinkage(ChartLinkageRangeParam rangeParam, TimeLinkageParam timeLinkageParam)
        {
            // Cross-line, time and time-range linkage share one filter: the switch must be on, the
            // target visible, not an index or index-theme chart, and accepted by IsAllowLink.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsCrossLineLink)
            {
                return;
            }

            foreach (var chart in CandleChartLinkDic)
            {
                var element = chart as UIElement;
                var isLinkCCrossLine = ChartConfigManager.ChartShowConfig.ChartLinkage.IsCrossLineLink;

                if (!element.IsVisible)
                {
                    continue;
                }

                var chartRangeParam = chart.GetLinkageRangeParam();

                // Index and index-data-theme charts never follow the cross line.
                if (chartRangeParam.ChartGroupType == ChartGroupBusType.IndexChart || chartRangeParam.ChartGroupType == ChartGroupBusType.IndexDataThemeChart)
                {
                    continue;
                }

                if (isLinkCCrossLine && IsAllowLink(rangeParam, chartRangeParam))
                {
                    chart.SetCrossLineLink(timeLinkageParam);
                }
            }

        }

        public void NotifyTimeLinkage(ChartLinkageRangeParam rangeParam, TimeLinkageParam timeLinkageParam)
        {
            // Same filter as NotifyCrossLineLinkage, gated by IsTimeLink and calling SetTimeLink.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeLink)
            {
                return;
            }

            foreach (var chart in CandleChartLinkDic)
            {
                var element = chart as UIElement;
                var isLinkTime = ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeLink;

                if (!element.IsVisible)
                {
                    continue;
                }

                var chartRangeParam = chart.GetLinkageRangeParam();
                if (chartRangeParam.ChartGroupType == ChartGroupBusType.IndexChart || chartRangeParam.ChartGroupType == ChartGroupBusType.IndexDataThemeChart)
                {
                    continue;
                }

                if (isLinkTime && IsAllowLink(rangeParam, chartRangeParam))
                {
                    chart.SetTimeLink(timeLinkageParam);
                }
            }
        }

        public void NotifyTimeRangeLinkage(ChartLinkageRangeParam rangeParam, TimeLinkageParam timeLinkageParam)
        {
            // Same filter as NotifyCrossLineLinkage, gated by IsTimeRangeLink and calling
            // SetTimeRangeLink.
            if (!ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeRangeLink)
            {
                return;
            }

            foreach (var chart in CandleChartLinkDic)
            {
                var element = chart as UIElement;
                var isLinkTimeRange = ChartConfigManager.ChartShowConfig.ChartLinkage.IsTimeRangeLink;

                if (!element.IsVisible)
                {
                    continue;
                }

                var chartRangeParam = chart.GetLinkageRangeParam();
                if (chartRangeParam.ChartGroupType == ChartGroupBusType.IndexChart || chartRangeParam.ChartGroupType == ChartGroupBusType.IndexDataThemeChart)
                {
                    continue;
                }

                if (isLinkTimeRange && IsAllowLink(rangeParam, chartRangeParam))
                {
                    chart.SetTimeRangeLink(timeLinkageParam);
                }
            }
        }

        /// <summary>
        /// No linkage switch and no IsAllowLink check here. IsLocateAllCandleTime chooses between
        /// every visible candle chart and only those with the source's CandleChartGroupHash.
        /// </summary>
        public void NotifyLocateCandleTime(ChartLinkageRangeParam rangeParam, LocateCandleTimeParam timeParam)
        {
            foreach (var chart in CandleChartLinkDic)
            {
                var element = chart as UIElement;
                var IsLink = ChartConfigManager.ChartShowConfig.IsLocateAllCandleTime;
                if (!element.IsVisible)
                {
                    continue;
                }

                var chartRangeParam = chart.GetLinkageRangeParam();
                if (IsLink || (!IsLink && rangeParam.CandleChartGroupHash == chartRangeParam.CandleChartGroupHash))
                {
                    chart.LocateCandleTime(timeParam);
                }
            }
        }

        /// <summary>
        /// Clears the locate shadow on every visible registered candle chart, whatever its range.
        /// </summary>
        public void NotifyClearLocateCandleTimeShadow()
        {
            foreach (var chart in CandleChartLinkDic)
            {
                var element = chart as UIElement;
                if (!element.IsVisible)
                {
                    continue;
                }

                var chartRangeParam = chart.GetLinkageRangeParam();
                chart.ClearLocateCandleTimeShadow();
            }
        }
    }
}
