/*
 * Wraps a MiniChartGroupView as a widget that switches between trend and candle display. Period,
 * security, indicator and cross-line calls go to the view or to its SimpleChartGroupViewModel data
 * context. When the view model shows candles, period and security changes also pick the K-line
 * type. Once CurrentChartTypes has been set, visibility drives persistence: becoming visible
 * restores indicators and period from the user's page config, and hiding writes them back through
 * OnSaveChartStates, which the view can also call through OnConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization
{
    public class MiniChartGroup : Widget, ISecuritySettable, IPeriodSettable, IChartGroupForMultiChart,IChangeTrendCanldeSettable, IIndicatorSettable,IChartGuidSettable, ITrendPlaybackIndicator
    {
        /// <summary>
        /// The view is created here and becomes the widget's child; the delegating members below
        /// rely on it and on its data context being a SimpleChartGroupViewModel.
        /// </summary>
        public MiniChartGroup(ViewableModule viewableModule) : base(viewableModule)
        {
            CastGroup = WidgetGroups.InLayout;//组件本身的跟随模式
            MiniChart = new MiniChartGroupView();
            Child = MiniChart;
        }
        private MiniChartGroupView MiniChart { get; set; }

        /// <summary>
        /// Last date handed to or read from the cross-line navigation methods; GetCrossDateTime,
        /// MoveToDate and MoveToDateAndPointY write it.
        /// </summary>
        private DateTime _currentDateTime;
        private DateTime CurrentDateTime
        {
            get { return _currentDateTime; }
            set { _currentDateTime = value; }
        }

        public Period module_period
        {
            get
            {
                return (this.MiniChart as IPeriodSettable).module_period;
            }
            set
            {
                (this.MiniChart as IPeriodSettable).module_period = value;

                // The period reaches the view first; the candle check then reads the view model,
                // and the K-line type is reset from the current security.
                if ((this.MiniChart.DataContext as SimpleChartGroupViewModel).IsShowCandle)
                    MiniChart.CurrentChartGroup.SetKlineType(ResetMiniKlineType(Security));
            }
        }
        public bool IsPeriodInit
        {
            get => MiniChart.IsPeriodInit;
            set => MiniChart.IsPeriodInit = value;
        }

        public void IndicatorChange(Period period, List<string> indicators, object source) => MiniChart.IndicatorChange(period, indicators, source);

        public List<string> MiniTrendIndicator
        {
            get
            {
                return (this.MiniChart as IIndicatorSettable).MiniTrendIndicator;
            }
            set
            {
                (this.MiniChart as IIndicatorSettable).MiniTrendIndicator = value;
            }
        }
        public List<string> MiniCandleIndicator
        {
            get
            {
                return (this.MiniChart as IIndicatorSettable).MiniCandleIndicator;
            }
            set
            {
                (this.MiniChart as IIndicatorSettable).MiniCandleIndicator = value;
            }
        }
        public override bool isLogicSealMember { get; set; }

        public Security Security
        {
            get
            {
                return (this.MiniChart.DataContext as ISecuritySettable).Security;
            }
            set
            {
                // The K-line type is chosen from the incoming security before the view model
                // receives it, so candle charts switch type together with the security.
                if ((this.MiniChart.DataContext as SimpleChartGroupViewModel).IsShowCandle)
                    MiniChart.CurrentChartGroup.SetKlineType(ResetMiniKlineType(value));

                (this.MiniChart.DataContext as ISecuritySettable).Security = value;
            }
        }


        /// <summary>
        /// OTC funds are drawn as a LinearMap; any other security uses NormalKLine.
        /// </summary>
        private KLineType ResetMiniKlineType(Security security)
        {
            return security.IsOtcFund() ? KLineType.LinearMap : KLineType.NormalKLine;
        }
        public ChartGroupBarTypes CurrentChartTypes
        {
            get
            {
                return (MiniChart as IChangeTrendCanldeSettable).CurrentChartTypes;
            }
            set
            {
                // Setting the chart types also hooks visibility changes and the view's
                // config-changed callback to the save and restore logic, so indicator persistence
                // only works after this setter has run.
                this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MiniChartGroup_IsVisibleChanged);
                MiniChart.OnConfigChanged = new Action(OnSaveChartStates);
                (MiniChart as IChangeTrendCanldeSettable).CurrentChartTypes = value;
            }
        }

        public ChartPointsTag ChartPointsTag
        {
            get => chartPointsTag;
            set => chartPointsTag = value;
        }


        public override void MarketChanged(string market)
        {

        }
        public override void StartDataFeed()
        {
            // Starting the feed only refreshes the view's bars; the market-change and stop methods
            // do nothing here.
            MiniChart.RefreshBar();

        }
        public override void StopDataFeed()
        {

        }
        public bool ShowSimpleTrendTitle
        {
            get => MiniChart.ShowSimpleTrendTitle;
            set => MiniChart.ShowSimpleTrendTitle = value;
        }

        public void SetTitleEmptyWidth(double width, bool isLeft)
        {
            MiniChart.SetTitleEmptyWidth(width, isLeft);
        }

        /// <summary>
        /// 判断是否超出图表范围
        /// </summary>
        /// <returns></returns>
        public bool IsOutPlotRange()
        {
            // When the view does not implement the interface, the chart counts as out of range.
            return (MiniChart as IChartGroupForMultiChart)?.IsOutPlotRange() ?? true;
        }
        /// <summary>
        /// 获取界面最左侧时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetCrossDateTime()
        {
            // Falls back to default(DateTime) when the view cannot answer, and keeps the result in
            // CurrentDateTime.
            CurrentDateTime = (MiniChart as IChangeTrendCanldeSettable)?.GetCrossDateTime() ?? default;
            return CurrentDateTime;
        }
        public void MoveToDate(DateTime dateTime, DateTime preDateTime, Period OriginPeriod, bool IsShowCrossLine, double priceValue)
        {
            // The date is recorded even when the view does not take part in navigation.
            CurrentDateTime = dateTime;
            (MiniChart as IChangeTrendCanldeSettable)?.MoveToDate(dateTime, preDateTime, OriginPeriod, IsShowCrossLine, priceValue);


        }
        public void SetShadowEnable(bool enable)
        {

        }

        public DateTime GetPreCrossDatetime(DateTime CurTime)
        {
            // Returns default(DateTime) when the view cannot answer.
            return (MiniChart as IChangeTrendCanldeSettable)?.GetPreCrossDatetime(CurTime) ?? default;
        }

        public void MoveToDateAndPointY(DateTime dateTime, double pointY)
        {
            CurrentDateTime = dateTime;
            (MiniChart as IChangeTrendCanldeSettable)?.MoveToDateAndPointY(dateTime, pointY);

        }

        #region 保存用户最新选择的副图指标  2023.10.31
        public string PriewPageName { get; set; }

        /// <summary>
        /// On becoming visible, the chart's saved tag for the current page, matched by ChartGuid,
        /// replaces ChartPointsTag; with no saved page or tag the existing tag is used. Indicator
        /// lists are deduplicated before they are applied, and the period is set last so the K-line
        /// reset sees the new state. Any other visibility change saves the chart state instead.
        /// </summary>
        private void MiniChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ChartPointsTag == null)
                return;
            if (e.NewValue.Equals(true))
            {
                // The page name is captured here so a later save, when the chart hides, writes to
                // the page it was shown on even if the current page has changed since.
                PriewPageName = ModuleHost.CurrentPageName;
                var PageCoding = XmlManagerPage.Instance.UserConfig.PageCodingCollections
                .FirstOrDefault(it => it.NavigationBarName == this.PriewPageName);
                if (PageCoding == null)
                {
                    // Distinct drops keys repeated by AddMiniTrendIndicator; for example, trend
                    // keys A, B, A become A, B.
                    MiniTrendIndicator = ChartPointsTag.TrendChecked.Distinct().ToList();
                    MiniCandleIndicator = ChartPointsTag.CandleChecked.Distinct().ToList();
                    this.module_period = new Period(ChartPointsTag.PeriodId, ChartPointsTag.PeriodName);
                    return;
                }

                var ExitChartPointsTag = PageCoding.ChartPointsTagCollections
                    .FirstOrDefault(it => it.ChartGuid == ChartPointsTag.ChartGuid);
                if (ExitChartPointsTag != null)
                {
                    ChartPointsTag = ExitChartPointsTag;
                    MiniTrendIndicator = ChartPointsTag.TrendChecked.Distinct().ToList();
                    MiniCandleIndicator = ChartPointsTag.CandleChecked.Distinct().ToList();
                    this.module_period = new Period(ChartPointsTag.PeriodId, ChartPointsTag.PeriodName);
                }
                else
                {
                    MiniTrendIndicator = ChartPointsTag.TrendChecked.Distinct().ToList();
                    MiniCandleIndicator = ChartPointsTag.CandleChecked.Distinct().ToList();
                    this.module_period = new Period(ChartPointsTag.PeriodId, ChartPointsTag.PeriodName);
                }
                return;
            }
            OnSaveChartStates();
        }

        /// <summary>
        /// Copies the current indicator lists (by reference) and the period id and name into the
        /// tag that GetPageCoding returns for this page, chart position and trend flag, and makes
        /// it the current tag. It then makes sure the page and the tag are in the user config.
        /// </summary>
        private void OnSaveChartStates()
        {
            if (this.ChartPointsTag == null)
                return;
            // Without an earlier show, the save falls back to the page that is current now.
            if (String.IsNullOrEmpty(PriewPageName))
                PriewPageName = ModuleHost.CurrentPageName;

            // The third argument is true only when the period equals the trend period.
            var CurrentChartPointTag = XmlManagerPage.Instance.UserConfig.GetPageCoding(PriewPageName, ChartPointsTag.ChartPostions.ToString(), this.module_period == Weldalio.Core.Periods.trend);
            CurrentChartPointTag.TrendChecked = this.MiniTrendIndicator;
            CurrentChartPointTag.CandleChecked = this.MiniCandleIndicator;
            CurrentChartPointTag.PeriodId = this.module_period.Id();
            CurrentChartPointTag.PeriodName = this.module_period.name;
            ChartPointsTag = CurrentChartPointTag;

            var MyPage = XmlManagerPage.Instance.UserConfig.PageCodingCollections.FirstOrDefault(it => it.NavigationBarName == PriewPageName);
            // A missing page is created holding just this tag.
            if (MyPage == null)
            {
                MyPage = new PageCoding()
                {
                    NavigationBarName = PriewPageName,
                };
                MyPage.ChartPointsTagCollections.Add(ChartPointsTag);
                XmlManagerPage.Instance.UserConfig.PageCodingCollections.Add(MyPage);
            }
            else
            {
                // When the page already holds a tag with the same ChartGuid, the collection is
                // left as is.
                var item = MyPage.ChartPointsTagCollections.FirstOrDefault(it => it.ChartGuid == ChartPointsTag.ChartGuid);
                if (item == null)
                {
                    MyPage.ChartPointsTagCollections.Add(ChartPointsTag);
                    return;
                }
                else if (item == ChartPointsTag)
                {
                    return;
                }
            }
        }
        #endregion

        public void RegistryFuncCallBack(Action<DateTime, double> action)
        {
            (MiniChart as IChartGroupForMultiChart)?.RegistryFuncCallBack(action);
        }

        public void RegistryIndicatorCallBack(Action<Period, List<string>, object> action) => MiniChart.RegistryIndicatorCallBack(action);

        public void SetIntermediateTime(Period period, DateTime intermediateDate) => MiniChart.SetIntermediateTime(period, intermediateDate);

        public void SetDateRange(DateTime preDate, Period period, DateTime beginDate, DateTime endDate) => MiniChart.SetDateRange(preDate, period, beginDate, endDate);

        public DateTime GetPreDatetimeInCache(DateTime CurTime) => MiniChart.GetPreDatetimeInCache(CurTime);

        /// <summary>
        /// Shows the indicator chart and appends its key; the list is not checked for duplicates,
        /// and the visibility restore removes them with Distinct.
        /// </summary>
        public void AddMiniTrendIndicator(string PackKey, string PackName, bool isMain)
        {
            MiniChart.CurrentChartGroup.ShowChart(PackKey, PackName, isMain);
            MiniTrendIndicator.Add(PackKey);
        }

        public void RemoveMiniTrendIndicator(string PackKey, string PackName, bool isMain)
        {
            // List.Remove drops only the first matching key.
            MiniChart.CurrentChartGroup.RemoveChart(PackKey, PackName, isMain);
            MiniTrendIndicator.Remove(PackKey);
        }

        /// <summary>
        /// Backing field for ChartPointsTag; null turns off both the visibility handler and the
        /// save.
        /// </summary>
        private ChartPointsTag chartPointsTag;
    }
}
