using System;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 分析图(小图) plug-in (id MiniChartGroupMT): the mini chart group (002's <c>MiniChartGroupView</c>, made by the
    /// mini chart group module as the pages' small charts are) under the plug-in's title bar. Security, period, chart
    /// types and date moves go on to the chart; <see cref="SaveConfig"/> keeps the chart's indicators and period under
    /// its page. Its director, the B2B subclass and <c>PluginHelps.CreateCustomMinichartGroupWidget</c> make it.
    /// </summary>
    public class MiniChartGroupMTPlugin : MTPluginBase<MiniChartGroupMTOptions, MiniChartGroupMTGeneralSettings, MiniChartGroupMTSecureSettings>,
        ISecuritySettable, IChartGuidSettable, IChangeTrendCanldeSettable
    {
        private ChartGroupBarTypes _chartTypes;
        private ChartPointsTag _chartPointsTag;
        private Security _security = Security.BadSecurity;

        public override bool isLogicSealMember { get; set; }

        public override PluginCastCapabilitys CastCapabilitys => base.CastCapabilitys | PluginCastCapabilitys.CastSecurity;

        /// <summary>
        /// The chart shown below the title bar; null while no mini chart group module is loaded.
        /// </summary>
        protected UIElement MiniChart { get; set; }

        public MiniChartGroupMTPlugin(PluginDirectorBase director, string pluginGuid = "") : base(director, pluginGuid)
        {
            InitLayout();
        }

        public virtual void InitLayout()
        {
            MiniChart = ModuleHost.GetViewableModule(WidgetKeys.MiniChartGroupWidget)?.CreateWidget();
            if (MiniChart != null)
            {
                MTPluginContent = MiniChart;
            }
        }

        private IChangeTrendCanldeSettable Chart => MiniChart as IChangeTrendCanldeSettable;

        public Security Security
        {
            get => _security;
            set
            {
                _security = value;
                if (MiniChart is ISecuritySettable chart)
                {
                    chart.Security = value;
                }
            }
        }

        public Period module_period
        {
            get => (MiniChart as IPeriodSettable)?.module_period ?? new Period(ChartPointsTag?.PeriodId ?? Periods.trend.Id(), ChartPointsTag?.PeriodName ?? Periods.trend.name);
            set
            {
                if (MiniChart is IPeriodSettable chart)
                {
                    chart.module_period = value;
                }
            }
        }

        public bool IsPeriodInit
        {
            get => (MiniChart as IPeriodSettable)?.IsPeriodInit ?? false;
            set
            {
                if (MiniChart is IPeriodSettable chart)
                {
                    chart.IsPeriodInit = value;
                }
            }
        }

        /// <summary>
        /// The security the chart is pinned to (a security's text, kept in the general settings); the chart
        /// shows it.
        /// </summary>
        public string FixSecurity
        {
            get => MTOptions.GeneralSettings.FixSecurity;
            set
            {
                MTOptions.GeneralSettings.FixSecurity = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Security = new Security(value);
                }
            }
        }

        /// <summary>What the chart follows (kept in the general settings).</summary>
        public Weldalio.DataModel.Business.Foundation.AnalysisChartType CurChartType
        {
            get => MTOptions.GeneralSettings.ChartType;
            set => MTOptions.GeneralSettings.ChartType = value;
        }

        /// <summary>The page the chart's state is kept under.</summary>
        public string PriewPageName { get; set; }

        public ChartPointsTag ChartPointsTag
        {
            get => _chartPointsTag;
            set
            {
                _chartPointsTag = value;
                if (MiniChart is IChartGuidSettable chart)
                {
                    chart.ChartPointsTag = value;
                }
            }
        }

        public ChartGroupBarTypes CurrentChartTypes
        {
            get => _chartTypes;
            set
            {
                _chartTypes = value;
                if (Chart != null)
                {
                    Chart.CurrentChartTypes = value;
                }
            }
        }

        /// <summary>
        /// Keeps the chart's shown indicators and period in its tag, and the tag in the page's list
        /// (the page entry made when missing), so the page finds them when it opens again.
        /// </summary>
        public void SaveConfig()
        {
            var tag = ChartPointsTag;
            if (tag == null)
            {
                return;
            }
            if (MiniChart is IIndicatorSettable indicators)
            {
                tag.TrendChecked = indicators.MiniTrendIndicator ?? tag.TrendChecked;
                tag.CandleChecked = indicators.MiniCandleIndicator ?? tag.CandleChecked;
            }
            if (MiniChart is IPeriodSettable chart && !chart.module_period.IsBad)
            {
                tag.PeriodId = chart.module_period.Id();
                tag.PeriodName = chart.module_period.name;
            }
            var pageName = string.IsNullOrEmpty(PriewPageName) ? ModuleHost.CurrentPageName : PriewPageName;
            var pages = XmlManagerPage.Instance.UserConfig.PageCodingCollections;
            var page = pages.FirstOrDefault(it => it.NavigationBarName == pageName);
            if (page == null)
            {
                page = new PageCoding { NavigationBarName = pageName };
                pages.Add(page);
            }
            if (!page.ChartPointsTagCollections.Any(it => it.ChartGuid == tag.ChartGuid))
            {
                page.ChartPointsTagCollections.Add(tag);
            }
        }

        public override void StartDataFeed()
        {
            (MiniChart as Widget)?.StartDataFeed();
        }

        public override void StopDataFeed()
        {
            (MiniChart as Widget)?.StopDataFeed();
        }

        public override void MarketChanged(string market)
        {
            (MiniChart as Widget)?.MarketChanged(market);
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                Security = securityArgs.CastSecurity;
            }
        }

        public DateTime GetPreCrossDatetime(DateTime CurTime) => Chart?.GetPreCrossDatetime(CurTime) ?? default;

        public DateTime GetPreDatetimeInCache(DateTime CurTime) => Chart?.GetPreDatetimeInCache(CurTime) ?? default;

        public DateTime GetCrossDateTime() => Chart?.GetCrossDateTime() ?? default;

        public void MoveToDate(DateTime dateTime, DateTime preDateTime, Period OriginPeriod, bool isShowCorssLine, double priceValue)
        {
            Chart?.MoveToDate(dateTime, preDateTime, OriginPeriod, isShowCorssLine, priceValue);
        }

        public void MoveToDateAndPointY(DateTime dateTime, double pointY)
        {
            Chart?.MoveToDateAndPointY(dateTime, pointY);
        }

        public void SetIntermediateTime(Period period, DateTime intermediateDate)
        {
            Chart?.SetIntermediateTime(period, intermediateDate);
        }

        public void SetDateRange(DateTime preDate, Period period, DateTime beginDate, DateTime endDate)
        {
            Chart?.SetDateRange(preDate, period, beginDate, endDate);
        }
    }
}
