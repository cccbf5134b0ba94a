/*
 * Builds a bar chart of one value per date, with a bottom date axis and a left value axis, fed by
 * an LGTPack of type ZJLX in Part mode that is queried at the server time read when the chart is
 * constructed. Each bar joins one of three RiseFall groups by the sign of its value, and the Fill
 * callback turns the chosen group into a rise, flat or fall brush. The header gets a right-docked
 * notice, and response pipelines are registered for the X axis, the data header and the Y axis.
 * Startup awaits StartAsync, and setting Security swaps the pack's security, stops the feed and
 * restarts it only while visible.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Context;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// Implements ISecuritySettable so the security can be set from outside; after construction,
    /// the Security setter is the only code here that changes the pack's security.
    /// </summary>
    public class LgtMoney : ChartPack, ISecuritySettable
    {
        //横坐标
        private DateTimeAxis axisX;

        //系列
        private BarSeriesVisual barSeries;

        //纵坐标
        private ContinuousAxis axisY;

        //LGT系列包
        public LGTPack Lgtpack { get; set; }

        public LgtMoney()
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
                Name = "陆股通买入净额（前交易日）",              //系列名
                ShowData = false,                                 //提示内容是否展示该系列数据
                BarWidth = new System.Windows.GridLength(0.8, System.Windows.GridUnitType.Star),
            };
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                Name = "数据",
                ShowGridLine = true,                               //是否显示网格
                AxisBrushKey = BrushKeys.L2,
                GridLineBrushKey = BrushKeys.L2,                   //网格线的笔触
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),
                SplitNum = 1,                                      // 自定义时使用, 分割几块
            };
            // _security is assigned before Lgtpack is built because the pack initializer copies
            // it, so the pack starts on BadSecurity until a valid Security is set.
            _security = Security.BadSecurity;
            Name = "陆股通当日资金流向"; //包名，保存到工作区用到
            //series
            Lgtpack = new LGTPack(new SeriesVisual[] { barSeries })
            {
                security = _security,
                type = LGTType.ZJLX,
                mode = DataMode.Part,
                Datetime = DataCenter.Current.ServerTimeV2, //设置时间，供获取数据调用查询日期
            };
            AddYAxis(axisY);
            AddXAxis(axisX);
            AddSeriesPack(Lgtpack);
            #region 添加分组
            // The three groups share GroupName RiseFall and their conditions exclude each other
            // for a non-null point: Data 5 matches only 涨, 0 only 平, -3 only 跌, and a null point
            // matches none of them.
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
            // Fill receives the groups a point fell into, keyed by GroupName; when a RiseFall
            // entry is present its Name picks the brush, and any other case falls back to C1.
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
            // InitHeader needs the header to be a DefaultDataHeaderTemplate, because the `as` cast
            // gives null for any other header type.
            var headerTemplate = template.HeaderTemplate as DefaultDataHeaderTemplate;
            InitHeader(headerTemplate);
            ChartTemplate = template;

            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));
            AddResponsePipline(new DataHeaderDefaultPipline());
            AddResponsePipline(new YAxisSymmetry(axisY));
            OnStartup += LgtMoney_OnStartup;
        }

        /// <summary>
        /// Adds a fixed notice text to the right side of the header's dock; foreground and font
        /// size are bound with SetResourceReference, so they follow later changes to those
        /// resources.
        /// </summary>
        private static void InitHeader(DefaultDataHeaderTemplate headerTemplate)
        {
            var dataSuspend = new System.Windows.Controls.TextBlock()
            {
                Text = "(该数据暂停更新)",
                Background = System.Windows.Media.Brushes.Transparent,
                Margin = new System.Windows.Thickness(0, 0, 18, 0),
            };
            dataSuspend.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, BrushKeys.C2);
            dataSuspend.SetResourceReference(System.Windows.Controls.TextBlock.FontSizeProperty, FontKeys.Smaller);
            headerTemplate.dock_main.AddChild(dataSuspend, System.Windows.Controls.Dock.Right);
        }

        /// <summary>
        /// The handler returns void to match the OnStartup event and awaits StartAsync with the
        /// packs the event passes, without checking IsVisible first.
        /// </summary>
        private async void LgtMoney_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

        private Security _security;
        /// <summary>
        /// A null or bad value, or one equal to the current security, is ignored and causes no
        /// restart. Otherwise the pack gets the new security before the feed is stopped, and the
        /// feed is started again only when the chart is visible, so a hidden chart stays stopped.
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
                Lgtpack.security = value;
                _security = value;
                StopDataFeed();
                if (!IsVisible)
                    return;
                StartDataFeed();
            }
        }
    }
}
