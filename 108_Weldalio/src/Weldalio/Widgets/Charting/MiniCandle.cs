/*
 * Builds a small, non-interactive line chart from a CandlePack60, with hidden axes, a transparent
 * background and a MiniTemplate whose layout is the chart itself. Response pipelines are
 * registered for the X range and for the Y range, the latter with BaseSource.First. Startup loads
 * data only if the chart is visible, a market change stops and restarts the feed while visible,
 * and the Security setter restarts the feed with no visibility check.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Core;
using Weldalio.Context;

namespace Weldalio.Widgets.Charting
{
    public class MiniCandle : ChartPack, ISecuritySettable
    {
        //横坐标
        private DateTimeAxis axisX;

        //系列
        private PolyLineSeriesVisual lineSeries;

        //纵坐标
        private ContinuousAxis axisY;

        private CandlePack60 candlepack;

        public MiniCandle()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),
                IsInterregional = false,
                ShowGridLine = false,
                IsAxisShow = false,
                IsGridLineClose = false,
            };
            lineSeries = new PolyLineSeriesVisual()      //线系列
            {
                Name = "K线小图",             //系列名
                BrushKey = Weldalio.UI.BrushKeys.Blue6,
            };
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 1,                                      // 自定义时使用, 分割几块
                IsAxisShow = false,                               //是否显示左下坐标轴
                GridLineBrushKey = BrushKeys.L1,                   //网格线的笔触
                GridLinePen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.L1, 1, DashStyles.Dash), //网格线的笔触
                ShowGridLine = false,                              //是否显示网格
                ShowBaseLine = true,                               //是否显示基线
                IsGridLineClose = false,                           //是否显示边界线
            };
            // The pack is built from _security right after this, so it starts on BadSecurity until
            // Security is set.
            _security = Security.BadSecurity;
            Name = "K线小图"; //包名，保存到工作区用到
            //series
            candlepack = new CandlePack60(new SeriesVisual[] { lineSeries })
            {
                security = _security, //设置证券
            };
            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(candlepack);

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new YAxisHighLow(axisY, source: BaseSource.First));

            EnableInteraction = false;
            SetBackgroundKey(BrushKeys.Transparent);
            ChartTemplate = new MiniTemplate(this, axisY);
            OnStartup += MiniCandle_OnStartup;
            OnMarketChanged += MiniCandle_OnMarketChanged;
        }

        /// <summary>
        /// Only a visible chart reloads on a market change, stopping the feed before starting it
        /// again; a hidden chart keeps its feed as it was.
        /// </summary>
        private void MiniCandle_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        /// <summary>
        /// Returns without starting when the chart is hidden, so a chart that is not visible at
        /// startup loads nothing here.
        /// </summary>
        private async void MiniCandle_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            if (!IsVisible)
                return;
            await StartAsync(packs);
        }

        private Security _security;
        /// <summary>
        /// A null or bad value, or one equal to the current security, is ignored. Any other value
        /// updates the pack and restarts the feed even when the chart is hidden.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                if (Security.IsNullOrBad(value))
                    return;
                if (value.Equals(_security))
                    return;
                candlepack.security = value;                
                _security = value;
                StopDataFeed();
                StartDataFeed();
            }
        }
    }

    /// <summary>
    /// Template named Mini that keeps the Y axis passed in and lays out nothing beyond the chart.
    /// </summary>
    public class MiniTemplate : WeldalioChartTemplate
    {
        AxisVisual axisY;

        public MiniTemplate(ChartPack chart, AxisVisual y) : base(chart) 
        {
            axisY = y;
        }

        public override string TemplateName
        {
            get
            {
                return "Mini";
            }
        }

        /// <summary>
        /// Plain auto-property with no initial value, so it holds its type's default until
        /// something assigns it.
        /// </summary>
        public override TemplateStyle TemplateStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the chart element itself, so no header or other frame surrounds it.
        /// </summary>
        public override FrameworkElement CreateLayout()
        {
            return Chart;
        }
    }
}
