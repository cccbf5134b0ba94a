/*
 * Runs a chart group for the USATradingState trend. It has a master chart driven by a
 * USABeforeAndAfterPack and one volume chart added in the row below. Assigning AllIndicatorKeys
 * builds both charts, and OthersTrendPack must exist before Security, StartDataFeed or
 * GetXAxisHandler is used. A new security is passed to every chart and to the pack before the feed
 * starts. The feed requests data, then calculates, initialises parameters, replots, updates titles
 * and resets the plot area, in that order. Mouse, key, zoom, removal and indicator-area overrides
 * do nothing here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;
using Weldalio.UI;
using Weldalio.Table;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;

namespace Weldalio.DataVisualization
{
    public class USABeforeAndAfterChartGroup : BaseChartGroup, IUSATradingStateSettable
    {
        public USABeforeAndAfterChartGroup(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = ContentGrid;
            module_period = Periods.trend;
        }
        
        public override bool isLogicSealMember { get; set; }
        public override double AddCrossLineToCenter(double MouseX)
        {
            return double.NaN;
        }

        public override Sdk.ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }

        /// <summary>
        /// Each child of ChartGrid is looked up in ChartBussinessDic, so every chart added to the
        /// grid needs a pack registered under it.
        /// </summary>
        public override void CalcAllChart(bool isPush = false)
        {
            foreach (IChart child in ChartGrid.Children)
            {
                ChartBussinessDic[child].CalcPlotData(Security, isPush);
            }
        }

        public override void ChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        public override void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        public override void ChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The X slider text is always empty for this group.
        /// </summary>
        public override string ConvertXSliderFormmat(DateTime date) => "";

        public override void InitAllParameter(bool isPush = false)
        {
            foreach (IChart child in ChartGrid.Children)
            {
                ChartBussinessDic[child].PlotParameterInit(isPush);
            }
        }

        public override void LeftRightKeyDown(object sender, KeyEventArgs e)
        { }

        public override void PlotIndicatorISArea(double left, double right, bool masterNeed)
        {
        }
        public override void RegisterFunction(IChartFunction value) { }

        public override void RemoveIndicatorISArea()
        {
        }

        public override void RemoveChart(string pakeKey, string packName, bool isMain)
        {
        }

        /// <summary>
        /// Axis widths are reset to the standard non-mini values before each chart redraws.
        /// </summary>
        public override void ReplotAllChart()
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                chart.GetPlotAreaData().LeftAxisWidth = ChartHelpers.LeftAxisWidth;
                chart.GetPlotAreaData().RightAxisWidth = ChartHelpers.RightAxisWidth;
                chart.Replot();
            }
        }

        /// <summary>
        /// The volume chart has no title-bar height and builds its data handler from the master
        /// pack's handler. If CreateDataHandler returns false, nothing is added to the group.
        /// </summary>
        internal void AddIndicatorWithoutBtnMelvinex(string key, string name)
        {
            var chart = new Chart();
            chart.GetPlotAreaData().TitleBarHeight = ChartHelpers.NoneTitleBarHeight;

            // This passes the name parameter as the volume chart's title.
            var trendVolumePack = new TrendVolumePack(key, name);
            if (!trendVolumePack.CreateDataHandler(OthersTrendPack.DataHandler))
            {
                return;
            }
            TrendBasePack trendBasePack = trendVolumePack;

            trendBasePack.SetContainer(chart);
            chart.GetElementMask().HideTopTitleBar(false);

            trendBasePack.XAxisVisiblity = true;
            chart.bussinessPack = trendBasePack;
            ChartBussinessDic.Add(chart, trendBasePack);

            ChartGrid.Children.Add(chart.AsFrameworkElement());
            ChartGrid.RowDefinitions.Add(RowDefinitionVolume);

            Grid.SetRow(chart.AsFrameworkElement(), 1);

            // Each chart already kept in RowDefinitions moves down one row, below the new volume
            // chart.
            foreach (var tempChart in RowDefinitions.Keys)
            {
                Grid.SetRow(tempChart.AsFrameworkElement(), Grid.GetRow(tempChart.AsFrameworkElement()) + 1);
            }
        }

        public override void ShowChart(string pakeKey, string packName, bool isMain)
        {
            AddIndicatorWithoutBtnMelvinex(pakeKey, packName);
        }

        public override void UpdateTitleInfo()
        {
            foreach (IChart child in ChartGrid.Children)
            {
                if (child.AsFrameworkElement().IsVisible)
                {
                    ChartBussinessDic[child].TitleInfoControlInit(DataCenter.Current.ServerTimeV2);
                }
            }
        }

        /// <summary>
        /// Both charts are built before the keys are added, because the volume chart needs
        /// OthersTrendPack.DataHandler.
        /// </summary>
        public override HashSet<string> AllIndicatorKeys { set { CreateTrendChart(); AddIndicatorKeys(value); } }

        private USABeforeAndAfterPack OthersTrendPack { get; set; }

        public override void InitializeLayout()
        {
            ChartGridAndMaskParent.Children.Add(ChartGrid);
            ContentGrid.Children.Add(ChartGridAndMaskParent);
            Grid.SetRow(ChartGrid, 0);
        }

        private void CreateTrendChart()
        {
            // OthersTrendPack is created here; the Security setter, StartDataFeed and
            // GetXAxisHandler read it, so they run correctly only after this method.
            OthersTrendPack = new USABeforeAndAfterPack(IndicatorKeys.TrendAndMaPack);
            OthersTrendPack.SetContainer(MasterChart);
            OthersTrendPack.XAxisVisiblity = false;
            MasterChart.bussinessPack = OthersTrendPack;
            AddMasterChart(MasterChart);
            ChartBussinessDic.Add(MasterChart, OthersTrendPack);
            MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            // A change in the master pack's Y-axis range redraws every chart in the group.
            OthersTrendPack.DataHandler.BaseYAxisHandler.RangeChanged += TrendChartGroup_RangeChanged;

            // The title is looked up under VolumePack while the chart is created under
            // USABeforeAndAfterVolumPack. If that key is missing, the out variable keeps its
            // default value and that value becomes the title.
            system_variable_instance.instance.key_to_display_name.TryGetValue(IndicatorKeys.VolumePack, out var KLineVolumInfo);
            ShowChart(IndicatorKeys.USABeforeAndAfterVolumPack, KLineVolumInfo, false);
        }

        private void TrendChartGroup_RangeChanged()
        {
            ReplotAllChart();
        }

        private async Task RequestTrendDataAsync()
        {
            // Push jobs are stopped and cleared before new trend data is requested.
            _AfterUsaPushJobs?.Stop();
            _AfterUsaPushJobs?.Clear();
            await OthersTrendPack.RequestTrendDataAsync(Security);
        }
        private readonly List<DataPushJob> _AfterUsaPushJobs = new List<DataPushJob>();
        private void ResetTrendState()
        {
            ResetPlotArea();
        }

        public override async void StartDataFeed()
        {
            // Nothing happens while the group is hidden or the security is null or bad.
            if (!IsVisible || Security.IsNullOrBad(Security)) { return; }
            var tempSecurity = Security;
            OthersTrendPack.ClearData();
            await RequestTrendDataAsync();
            // If Security changed during the await, this run stops and leaves drawing to the feed
            // started by the newer assignment.
            if (tempSecurity != Security) { return; }
            CalcAllChart(false);
            InitAllParameter(false);
            ReplotAllChart();
            UpdateTitleInfo();
            ResetTrendState();
        }

        public override void StopDataFeed()
        {
        }

        
        public override void ResetAutionRectParamter() { }

        public override Task ZoomChartGroup(object sender, MouseWheelEventArgs e)
        {
            return null;
        }

        protected override XAxisHandler GetXAxisHandler()
        {
            return OthersTrendPack.DataHandler.BaseXAxisHandler;
        }

        public override Security Security
        {
            get => _security;
            set
            {
                // Assigning the same security again does nothing. Each child is cast to Chart, so
                // ChartGrid must hold only Chart instances.
                if (_security == value) return;
                _security = value;
                foreach (Chart child in ChartGrid.Children)
                {
                    child.security = value;
                }
                OthersTrendPack.security = value;
                StartDataFeed();
            }
        }

        /// <summary>
        /// Starts as PRE_AFTER_TRADING until a different value is assigned.
        /// </summary>
        USATradingState USATradingState = USATradingState.PRE_AFTER_TRADING;
        public USATradingState UsaTradingState
        {
            get => USATradingState;
            set
            {
                // Only a real change reaches the pack and calls RestartDataFeed.
                if (USATradingState != value)
                {
                    USATradingState = value;
                    OthersTrendPack.UsaTradingState = value;
                    RestartDataFeed();
                }
            }
        }
    }
}
