using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group (trend, candle or tick charts with their indicator panes) as modules, pages
    /// and chart functions drive it: layout, indicators shown, crosshair and the functions it hosts.
    /// </summary>
    public interface IRefactoryChartGroup
    {
        ChartGroupBusType ChartGroupType { get; set; }

        Period module_period { get; set; }

        DateTime time { get; set; }

        Grid ParentGrid { get; set; }

        string IndicatorGroupName { get; set; }

        HashSet<string> AllIndicatorKeys { set; }

        HashSet<string> ShowIndicatorKeys { get; set; }

        bool ShowIndicatorPanel { get; }

        bool IsShowIndicatorManage { get; set; }

        bool IsStockflag { get; set; }

        bool DataChangeEnabled { get; set; }

        ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }

        bool is_have_cross_line { get; set; }

        bool menu_is_show_cross_line { get; set; }

        bool IsShowMainChartBtn { get; set; }

        /// <summary>The row weights of the master and deputy charts; null keeps the group's own.</summary>
        ChartGridLayoutParams ChartGridLayoutSetting { get; set; }

        /// <summary>Whether the charts show their top title bar (the indicators' names and values).</summary>
        bool IsEnableIndicatorTitlePanel { get; set; }

        bool IsShowIndicatorListBtn { get; set; }

        bool IsShowIndicatorSetBtn { get; set; }

        HashSet<string> OpenedIndicatorKeys { get; set; }

        void OuterSetIndicatorPanelVisible(bool isVisible, bool isShowManageBtn);

        void InitializeLayout();

        void InitFloatMask();

        void ShowChart(string packKey, string packName, bool isMain = false);

        bool OnAddtionalEventSolution<T>(T Param);

        void RemoveChart(string packKey, string packName, bool isMain = false);

        void RegisterFunction(IChartFunction value);

        void RaiseNotifyCustomizedEvent(EventType type, EventArgs e);

        void SetCrossDateAsync(DateTime time, bool needShowCrossLine);

        void SetKlineType(KLineType kLineType = KLineType.NormalKLine);

        void SetShowChipsWidget();

        void ResetMultiTrendStatus();

        void UpdateChartParam();

        bool IsOutOfMainChartRange(Point point);

        bool IsOutOfMainChartAutionRange(Point point);
    }
}
