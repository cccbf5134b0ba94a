/*
 * Chooses which security-linkage charts receive a new security and applies it to them.
 * SetWidgetLink builds a set of DIY group IDs, seeded with the flexible group and the source's
 * group for a non-DIY area on a DIY page. It widens that set by the configured link range and
 * collects the visible target charts. Then it sets the security on each chart whose group is in
 * the set and on each collected chart. For range 1, GetWidgetsWithCurrentWindow widens the reach
 * step by step through shared windows and groups until no new main chart group is found.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Created on the first call to GetInstance and reused afterwards.
    /// </summary>
    public class SecurityLinkExecute
    {
        private static SecurityLinkExecute _linkExecute;
        public static SecurityLinkExecute GetInstance()
        {
            if (_linkExecute == null)
            {
                _linkExecute = new SecurityLinkExecute();
            }
            return _linkExecute;
        }

        /// <summary>
        /// 判断主图区域有没有关联组
        /// </summary>
        /// <param name="allWidgets"></param>
        /// <param name="groupList"></param>
        /// <param name="chartWidgets"></param>
        /// <returns></returns>
        private bool IsContainChartGroup(IEnumerable<IChartSecurityLinkage> allWidgets, List<string> groupList, out IEnumerable<IChartSecurityLinkage> chartWidgets)
        {
            // Only main chart groups whose DiyGroupID is in groupList are selected. The result is
            // a deferred query, evaluated again each time the caller enumerates it.
            chartWidgets = allWidgets.Where(item => item.ChartLinkagePara.WidgetKey == WidgetKeys.MainChartGroup && groupList.Contains(item.ChartLinkagePara.DiyGroupID));
            return chartWidgets.Count() > 0;
        }

        private void AddLinkWidget(ref List<IChartSecurityLinkage> securityLinkages, IChartSecurityLinkage securityLinkage)
        {
            // Only visible UIElements are collected, each once. A linkage that is not a UIElement
            // is dropped.
            UIElement element = securityLinkage as UIElement;
            if (element != null)
            {
                if (element.IsVisible && !securityLinkages.Contains(securityLinkage))
                {
                    securityLinkages.Add(securityLinkage);
                }
            }
        }

        private void AddLinkWidgets(ref List<IChartSecurityLinkage> securityLinkages, IEnumerable<IChartSecurityLinkage> widgets)
        {
            foreach (var widget in widgets)
            {
                AddLinkWidget(ref securityLinkages, widget);
            }
        }

        private IEnumerable<IChartSecurityLinkage> GetWidgetsWithCurrentWindow(ref List<string> groups, ChartLinkageRangeParam sourceRange, IEnumerable<IChartSecurityLinkage> allLinkWidgets)
        {
            IEnumerable<IChartSecurityLinkage> chartLinkageCharts = new List<IChartSecurityLinkage>();
            var windowIdList = new List<string>();
            var groupLists = new List<string>();
            // A window is seeded only when the source is itself a main chart group; otherwise only
            // the passed groups start the search.
            if (sourceRange.WidgetKey == WidgetKeys.MainChartGroup)
            {
                windowIdList.Add(sourceRange.MultiScreenWindowID);
            }
            if (groups != null) 
            {
                groupLists.AddRange(groups);
            }
            

            bool flag = true;
            while (flag)
            {
                // Each round picks the remaining main chart groups that lie in a known window or a
                // known group. Example: source in window W1; a chart in W1 with group G2 adds G2,
                // then a chart in W2 with group G2 adds W2, whose charts are picked next round.
                var tmp = allLinkWidgets.Where(item => item.ChartLinkagePara.WidgetKey == WidgetKeys.MainChartGroup)
                    .Where(item => windowIdList.Contains(item.ChartLinkagePara.MultiScreenWindowID) || groupLists.Contains(item.ChartLinkagePara.DiyGroupID))
                    .ToList();
                if (tmp.Any())
                {
                    // Charts with an empty group add their window but not their group.
                    groupLists = groupLists.Union(tmp.Where(item => !DiyGroup.IsEmptyGroup(item.ChartLinkagePara.DiyGroupName)).Select(item => item.ChartLinkagePara.DiyGroupID).Distinct()).ToList();
                    windowIdList = windowIdList.Union(tmp.Select(item => item.ChartLinkagePara.MultiScreenWindowID).Distinct()).ToList();
                    // Removing found charts shrinks the pool, so each round can only find new
                    // charts and the loop ends when none remain. The widened group list goes back
                    // to the caller through groups.
                    allLinkWidgets = allLinkWidgets.Except(tmp);
                    chartLinkageCharts = chartLinkageCharts.Union(tmp);
                    flag = true;
                }
                else 
                {
                    flag = false;
                }
            }
            groups = groupLists;
            return chartLinkageCharts;
        }

        /// <summary>
        /// 设置品种关联
        /// </summary>
        /// <param name="sourceRange"></param>
        /// <param name="security"></param>
        /// <param name="allLinkWidgets"></param>
        public void SetWidgetLink(ChartLinkageRangeParam sourceRange, Security security, IEnumerable<IChartSecurityLinkage> allLinkWidgets)
        {
            var actionWidgets = new List<IChartSecurityLinkage>();
            var groups = new List<string>();
            IEnumerable<IChartSecurityLinkage> chartLinkageCharts = new List<IChartSecurityLinkage>();

            if (sourceRange.ChartGroupType == ChartGroupBusType.NoDIYAreaInDIYPage)
            {
                groups.Add(DiyGroup.FlexibleGroup);
                if (!DiyGroup.IsEmptyGroup(sourceRange.DiyGroupName))
                {
                    groups.Add(sourceRange.DiyGroupID);
                }
            }

            var securityLink = ChartConfigManager.ChartShowConfig.ChartLinkage.IsSecurityLink;
            if (securityLink)
            {
                // Range handling runs when the source is a main chart group, or when a main chart
                // group already belongs to a seeded group; in that case chartLinkageCharts holds
                // those charts.
                if (sourceRange.WidgetKey == WidgetKeys.MainChartGroup || IsContainChartGroup(allLinkWidgets, groups, out chartLinkageCharts))
                {
                    var linkRange = ChartConfigManager.ChartShowConfig.ChartLinkage.GetLinkRange(sourceRange.ChartGroupType);

                    //判断是否超屏关联
                    if (linkRange == 2)
                    {
                        // Range 2: every main chart group becomes a target, and all their
                        // non-empty group IDs join the set.
                        chartLinkageCharts = allLinkWidgets.Where(item => item.ChartLinkagePara.WidgetKey == WidgetKeys.MainChartGroup);
                        groups.AddRange(chartLinkageCharts.Where(item => !DiyGroup.IsEmptyGroup(item.ChartLinkagePara.DiyGroupName)).Select(item => item.ChartLinkagePara.DiyGroupID).Distinct());
                    }
                    //判断是否同屏关联
                    else if (linkRange == 1 && sourceRange.ChartGroupType == ChartGroupBusType.NoDIYAreaInDIYPage)
                    {

                        // Range 1 from a DIY page: targets and groups come from the window and
                        // group search.
                        chartLinkageCharts = GetWidgetsWithCurrentWindow(ref groups, sourceRange, allLinkWidgets);
                    }
                    else if (linkRange == 0)
                    {
                        // Range 0 keeps the charts found by IsContainChartGroup and adds their
                        // non-empty groups. When the source is a main chart group, that check was
                        // short-circuited, and chartLinkageCharts is still the empty list.
                        groups.AddRange(chartLinkageCharts.Where(item => !DiyGroup.IsEmptyGroup(item.ChartLinkagePara.DiyGroupName)).Select(item => item.ChartLinkagePara.DiyGroupID).Distinct());
                    }
                    AddLinkWidgets(ref actionWidgets, chartLinkageCharts);
                }

            }

            //指标组要单独判断
            foreach (var widget in allLinkWidgets)
            {
                // Every visible chart whose group is in the final set is also collected for the
                // pass below.
                if (groups.Contains(widget.ChartLinkagePara.DiyGroupID))
                {
                    AddLinkWidget(ref actionWidgets, widget);
                    widget.SetSecurityLink(sourceRange, security);
                }
            }

            // Finally every collected chart receives the source range and the security.
            foreach (var linkWidget in actionWidgets)
            {
                linkWidget.SetSecurityLink(sourceRange, security);
            }
        }

    }
}
