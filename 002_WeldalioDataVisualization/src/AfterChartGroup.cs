/*
 * Shows an after-hours trend chart with a volume chart beneath it, and keeps both fed with data.
 * Setting AllIndicatorKeys builds an AfterTradingPack for the master chart and a volume pack that
 * reads from the same data handler. Setting Security then starts the feed. It requests data,
 * subscribes to a push job, and recalculates and replots every chart. Pushes and a 60-second timer
 * repeat that refresh on the UI dispatcher. ChartBussinessDic links each chart in ChartGrid to its
 * pack. The Security setter reads OthersTrendPack, so the indicator keys must be set first. Most
 * mouse, zoom and crossline overrides do nothing here.
 */
using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Weldalio.Table;
using Weldalio.Core;
using static Weldalio.Core.Periods;
using Weldalio.Sdk;
using System.Threading.Tasks;
using Weldalio.DataVisualization.Interface;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.LayoutManager;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization
{
    public class AfterChartGroup : BaseChartGroup, ITimerCallBackSettable
    {
        #region fields

        /// <summary>
        /// Holds the push jobs created by RequestTrendDataAsync, each with Job_Pushed attached.
        /// StopDataFeed detaches the handlers before emptying the list.
        /// </summary>
        private readonly List<DataPushJob> _AfterTradingPushJobs = new List<DataPushJob>();

        #endregion

        public AfterChartGroup(ViewableModule parent_module)
            : base(parent_module)
        {
            // ContentGrid becomes the root content; InitializeLayout later nests the chart grid
            // inside it.
            this.Child = this.ContentGrid;
            module_period = trend;
        }

        #region Properties

        public override bool isLogicSealMember { get; set; }

        #endregion

        #region Method Implementations


        /// <summary>
        /// Returns NaN rather than a position, so no crossline is centred in this group.
        /// </summary>
        public override double AddCrossLineToCenter(double MouseX)
        {
            return double.NaN;
        }

        public override ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }

        /// <summary>
        /// Looks up each grid child in ChartBussinessDic, so every chart added to ChartGrid must
        /// also be registered there, as both chart-creating methods do.
        /// </summary>
        public override void CalcAllChart(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                this.ChartBussinessDic[chart].CalcPlotData(Security, isPush);
            }
        }

       
        public override void ChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
            return;
        }

        public override void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            return;
        }

        public override void ChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
            return;
        }

        public override string ConvertXSliderFormmat(DateTime date)
        {
            return "";
        }

        public override void InitAllParameter(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                ChartBussinessDic[chart].PlotParameterInit(isPush);
            }
        }

        public override void LeftRightKeyDown(object sender, KeyEventArgs e)
        {
            return;
        }

        public override void PlotIndicatorISArea(double left, double right, bool isNeed)
        {
            return;
        }


        public override void RegisterFunction(IChartFunction value)
        {
            return;
        }

        public override void RemoveIndicatorISArea()
        {
            return;
        }


        public override void RemoveChart(string pakeKey, string packName, bool isMain)
        {
            return;
        }

        /// <summary>
        /// Copies the shared left and right axis widths onto every chart before replotting, so the
        /// master and volume panes line up horizontally.
        /// </summary>
        public override void ReplotAllChart()
        {
            foreach (IChart chart in this.ChartGrid.Children)
            {
                chart.GetPlotAreaData().LeftAxisWidth = ChartHelpers.LeftAxisWidth;
                chart.GetPlotAreaData().RightAxisWidth = ChartHelpers.RightAxisWidth;
                chart.Replot();
            }
        }

        #endregion


        /// <summary>
        /// Add an indicator with out button, eg: in tradepost
        /// </summary>
        internal void AddIndicatorWithoutBtnMelvinex(string key, string name)
        {
            // Builds a chart with no title bar and a volume pack that takes OthersTrendPack's data
            // handler, so it plots the master chart's data rather than loading its own.
            IChart _chart = new Chart();
            _chart.GetPlotAreaData().TitleBarHeight = ChartHelpers.NoneTitleBarHeight;
            TrendBasePack barpack;

            TrendVolumePack vol_pack = new TrendVolumePack(key, name);
            // When the handler cannot be created, this returns before the chart is added to the
            // dictionary or the grid.
            if (!vol_pack.CreateDataHandler(OthersTrendPack.DataHandler))
            {
                return;
            }
            barpack = vol_pack;
            barpack.SetContainer(_chart);
            _chart.GetElementMask().HideTopTitleBar(false);
            // The x-axis is shown on this lower chart, while CreateTrendChart hides it on the
            // master chart.
            barpack.XAxisVisiblity = true;
            _chart.bussinessPack = barpack;

            this.ChartBussinessDic.Add(_chart, barpack);
            this.ChartGrid.Children.Add(_chart.AsFrameworkElement());
            this.ChartGrid.RowDefinitions.Add(RowDefinitionVolume);
            // The new chart takes row 1, below the master chart in row 0. Every chart listed in
            // RowDefinitions then moves down one row, for example from row 1 to row 2.
            Grid.SetRow(_chart.AsFrameworkElement(), 1);
            foreach (IChart chart in RowDefinitions.Keys)
            {
                Grid.SetRow(chart.AsFrameworkElement(), Grid.GetRow(chart.AsFrameworkElement()) + 1);
            }
        }


        public override void ShowChart(string pakeKey, string packName, bool isMain)
        {
            // isMain is ignored; every shown chart is added as a volume chart without a button.
            AddIndicatorWithoutBtnMelvinex(pakeKey, packName);
        }

        public override void UpdateTitleInfo()
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                if (chart.AsFrameworkElement().IsVisible)
                {
                    // Hidden charts are skipped; visible ones get titles built from the server
                    // time.
                    ChartBussinessDic[chart].TitleInfoControlInit(DataCenter.Current.ServerTimeV2);
                }
            }
        }


        public override HashSet<string> AllIndicatorKeys
        {
            set
            {
                // The trend and volume charts are created before the keys reach the base class,
                // and each assignment runs CreateTrendChart again.
                CreateTrendChart();
                AddIndicatorKeys(value);
            }
        }



        public override void InitializeLayout()
        {
            this.ChartGridAndMaskParent.Children.Add(ChartGrid);
            this.ContentGrid.Children.Add(ChartGridAndMaskParent);
            Grid.SetRow(this.ChartGrid, 0);
        }



        #region new Trend



        //trade timeline.
        protected virtual TrendBasePack OthersTrendPack { get; set; }




        /// <summary>
        /// Attaches an AfterTradingPack to MasterChart and registers the pair. It replots all
        /// charts whenever the pack's Y-axis range changes, then adds the volume chart.
        /// </summary>
        private void CreateTrendChart()
        {
            this.OthersTrendPack = new AfterTradingPack(IndicatorKeys.TrendAndMaPack);
            this.OthersTrendPack.SetContainer(this.MasterChart);

            this.OthersTrendPack.XAxisVisiblity = false;
            this.MasterChart.bussinessPack = OthersTrendPack;
            this.AddMasterChart(this.MasterChart);

            this.ChartBussinessDic.Add(this.MasterChart, OthersTrendPack);
            this.MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            this.OthersTrendPack.DataHandler.BaseYAxisHandler.RangeChanged += TrendChartGroup_RangeChanged;
            string presentName;
            // The display name is looked up under VolumePack, while the chart is shown under
            // AfterVolumePack. If no name is found, presentName stays null.
            system_variable_instance.instance.key_to_display_name.TryGetValue(IndicatorKeys.VolumePack, out presentName);

            this.ShowChart(IndicatorKeys.AfterVolumePack, presentName, false);
        }

        private void TrendChartGroup_RangeChanged()
        {
            this.ReplotAllChart();
        }
   

        async private Task RequestTrendDataAsync()
        {
            // Calls Stop on the job list and then empties it before a new request. The list is
            // readonly, so the null checks never skip these calls.
            _AfterTradingPushJobs?.Stop();
            _AfterTradingPushJobs?.Clear();

            Security requestedSecurity = this.Security;
            await (OthersTrendPack as AfterTradingPack).RequestTrendDataAsync(requestedSecurity);
            // If Security changed while the request was awaited, no job is created. A late reply
            // for the old security therefore never gets a push subscription.
            if (requestedSecurity != this.Security)
            {
                return;
            }
            DataPushJob job = (OthersTrendPack as AfterTradingPack).GetAfterTradingPushJob(this.Security);
            _AfterTradingPushJobs.Add(job);
            job.Pushed += Job_Pushed;
        }


        private void ResetTrendState()
        {


            this.ResetPlotArea();

        }


        /// <summary>
        /// Caches the pushed reply on the calling thread. The chart work is queued to the UI
        /// dispatcher in the order calculate, initialise parameters, replot, then update titles.
        /// </summary>
        private void Job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var replydata = TrendDetailsDataCache.FromDataResponseV2(data_response as DataResponseV2);
            (OthersTrendPack as AfterTradingPack).CachedData(replydata);

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CalcAllChart();
                InitAllParameter();
                ReplotAllChart();
                UpdateTitleInfo();
            }), null);
        }


        public override async void StartDataFeed()
        {
            // Nothing is fetched while the group is hidden or the security is null or bad.
            if (!IsVisible || this.Security.IsNullOrBad())
            {
                return;
            }
            Security tempSecurity = Security;
            OthersTrendPack.ClearData();
            await RequestTrendDataAsync();
            // This check repeats the security test after the await, so an outdated result is never
            // drawn.
            if (tempSecurity != Security)
            {
                return;
            }
            CalcAllChart();
            InitAllParameter();
            ReplotAllChart();
            UpdateTitleInfo();
            ResetTrendState();

            // The 60-second timer is registered only when the data handler has an after-trading
            // cache.
            if ((OthersTrendPack.DataHandler as ITrendInnerDataProvider)?.GetAfterTradingCache() != null)
            {
                GlobalTimers.Instance.Registry(this, 60d);
            }
        }

        public override void StopDataFeed()
        {
            // Detaches Job_Pushed from each job before the list is cleared, so jobs left running
            // cannot call back into this group.
            GlobalTimers.Instance.UnRegistry(this);
            foreach (DataPushJob pushJob in _AfterTradingPushJobs)
            {
                pushJob.Pushed -= Job_Pushed;
            }
            _AfterTradingPushJobs.Stop();
            _AfterTradingPushJobs.Clear();
        }





        /// <summary>
        /// Runs on the dispatcher because chart updates touch WPF elements. AutoFlushTrendLineStart
        /// is called before the same recalculation sequence that StartDataFeed uses.
        /// </summary>
        public void TimerElapedCallBack()
        {
            Dispatcher.BeginInvoke(
                       new Action(() =>
                       {
                           (OthersTrendPack as AfterTradingPack).AutoFlushTrendLineStart();
                           CalcAllChart();
                           InitAllParameter();
                           ReplotAllChart();
                           UpdateTitleInfo();
                           ResetTrendState();
                       }));
        }

        public override void ResetAutionRectParamter()
        {
        }

        public override Task ZoomChartGroup(object sender, MouseWheelEventArgs e)
        {
            return null;
        }



        protected override XAxisHandler GetXAxisHandler()
        {
            // The X axis comes from the master pack's data handler, which the volume chart also
            // uses.
            return this.OthersTrendPack.DataHandler.BaseXAxisHandler;
        }

       

        #endregion

        #region member property
        public override Security Security
        {
            get { return this._security; }
            set
            {
                // Assigning an equal security returns early, so no second data request is made.
                if (_security == value)
                {
                    return;
                }

                _security = value;
                // Each grid child is cast to Chart and given the new security before the pack is,
                // and only then is the feed restarted.
                foreach (Chart chart in this.ChartGrid.Children)
                {
                    chart.security = value;
                }

                OthersTrendPack.security = value;



                this.StartDataFeed();
            }
        }


        #endregion


    }

}
