using System;
using System.Collections.Generic;
using Weldalio.Core;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using Weldalio.Context;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// Implements ISecuritySettable; the Security setter is the only code here that changes
    /// rzjepack's security after construction.
    /// </summary>
    public class MarginNet : ChartPack, ISecuritySettable
    {
        //横坐标
        private DateTimeAxis axisX;

        //系列
        private BarSeriesVisual barSeries;

        //纵坐标
        private ContinuousAxis axisY;

        //融券净额包
        private RQJEpack rzjepack;

        public MarginNet()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                AxisBrushKey = BrushKeys.L2,
                GridLineBrushKey = BrushKeys.L2,
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true,
            };

            barSeries = new BarSeriesVisual
            {
                Name = "融券卖出净额（前交易日）",              //系列名
                ShowData = false,                       //提示内容是否展示该系列数据
                BarWidth = new System.Windows.GridLength(0.8, System.Windows.GridUnitType.Star),
            };
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,                                                //是否显示网格
                AxisBrushKey = BrushKeys.L2,
                GridLineBrushKey = BrushKeys.L2,                                    //网格线的笔触
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 1,                                                       // 自定义时使用, 分割几块
            };
            // Starts on a concrete security instead of BadSecurity, so data can load without
            // Security ever being set; because the setter ignores an equal value, setting this
            // same security later triggers no restart.
            _security = new Security("USHI", new Code("1A0001"));
            Name = "融券净额"; //包名，保存到工作区用到
            //series
            rzjepack = new RQJEpack(new SeriesVisual[] { barSeries })
            {
                security = _security,
                Datetime = DataCenter.Current.ServerTimeV2, //设置时间，供获取数据调用查询日期
            };

            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(rzjepack);

            #region 添加分组
            // Classifies each non-null point by sign so Fill can color it: Data 1.2 matches only
            // 涨, 0 only 平, -0.4 only 跌; a null point matches no group.
            barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = (x, y) =>
                {
                    if (y != null && y.Data > 0)
                        return true;
                    return false;
                },
                Name = "涨",
                GroupName = "RiseFall",
            });
            barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = (x, y) =>
                {
                    if (y != null && y.Data == 0)
                        return true;
                    return false;
                },
                Name = "平",
                GroupName = "RiseFall",
            });
            barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = (x, y) =>
                {
                    if (y != null && y.Data < 0)
                        return true;
                    return false;
                },
                Name = "跌",
                GroupName = "RiseFall",
            });
            // Picks the brush from the RiseFall group's Name and falls back to C1 when that group
            // is absent or has another name.
            barSeries.Fill = new Func<Dictionary<string, DataGroup>, string>(groups =>
            {
                if (groups.ContainsKey("RiseFall"))
                {
                    var group = groups["RiseFall"];
                    if (group.Name == "跌")
                        return BrushKeys.DataFall;
                    else if (group.Name == "平")
                        return BrushKeys.Orange6;
                    else if (group.Name == "涨")
                        return BrushKeys.DataRise;
                }
                return BrushKeys.C1;
            });
            #endregion

            //模板
            var template = new DefaultChartTemplate(this);
            // The default template is used as is, with no header changes.
            ChartTemplate = template;

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            AddResponsePipline(new YAxisSymmetry(axisY));

            OnMarketChanged += FinancingNet_OnMarketChanged;
            OnStartup += FinancingNet_OnStartup;
        }

        private async void FinancingNet_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

        /// <summary>
        /// A market change reloads through RestartDataFeed only when the chart is visible; a hidden
        /// chart ignores it and keeps its feed state.
        /// </summary>
        private void FinancingNet_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
                RestartDataFeed();
        }

        private Security _security;
        /// <summary>
        /// Null, bad or equal values are ignored; otherwise the pack's security is updated before
        /// the feed is stopped, and the feed restarts only if the chart is visible.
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
                rzjepack.security = value;
                _security = value;
                StopDataFeed();
                if (!IsVisible)
                    return;
                StartDataFeed();
            }
        }
    }
}
