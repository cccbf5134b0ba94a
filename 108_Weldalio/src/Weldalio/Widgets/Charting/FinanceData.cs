/*
 * Shows one financial statement of a security as bars for a chosen field, plus a year-on-year
 * line, and picks the statement by the chart's Name. When the control loads, the template's two
 * combo boxes are filled: one chooses which of the statement's three fields the shared
 * FinanceDataPack requests, the other which report dates. A combo selection, a new security or a
 * market change updates that pack and restarts the feed, but only while the control is visible. At
 * startup the current trade time is fetched and written into the packs before they start.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using GalvoLin.Interactions;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.Widgets.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.Charting
{
    public class FinanceData : ChartPack, Context.ISecuritySettable
    {
        /// <summary>
        /// Keys are statement names. FinaceData_Loaded looks up this.Name here, so Name must equal
        /// one of the three keys before the control loads, or the lookup throws
        /// KeyNotFoundException. The three cash-flow fields are rebuilt with their own display
        /// names but keep the original field IDs.
        /// </summary>
        readonly Dictionary<string, List<QuoteField>> dic;

        /// <summary>
        /// Position matters: the interval handler switches on each entry's index, so reordering
        /// this list changes which report dates an entry selects.
        /// </summary>
        readonly List<string> list;

        DateTimeAxis axisX;

        PolyLineSeriesVisual lineSeries;

        BarSeriesVisual barSeries;

        ContinuousAxis axisY;

        ContinuousAxis axisYa;



        /// <summary>
        /// 会计年度 制表类型
        /// </summary>
        SeriesPacks.FinanceDataPack data_value;

        Security _security;

        public FinanceData()
        {
            dic = new Dictionary<string, List<QuoteField>>()
            {
                { "利润表",new List<QuoteField>(){ QuoteFields.business_total,QuoteFields.ZYYWLR,QuoteFields.JLR} },
                { "资产负债表",new List<QuoteField>(){ QuoteFields.ZCZJ,QuoteFields.FZHJ,QuoteFields.total_shareholders_equity} },
                { "现金流量表",new List<QuoteField>()
                    {
                        new QuoteField(QuoteFields.JYJE.FieldID, "经营净额", FieldDataType.Double, TradeClass.Finance),
                        new QuoteField(QuoteFields.TZXJLJE.FieldID, "投资净额", FieldDataType.Double, TradeClass.Finance),
                        new QuoteField(QuoteFields.CZXJLJE.FieldID, "筹资净额", FieldDataType.Double, TradeClass.Finance)
                    } },
            };

            list = new List<string>() { "最新", "年报", "中报", "一季报", "三季报" };

            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",

                //轴线显示时间格式
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:yy}/{0:MM}"),

                //0331->[03-31,06-30),[去年]12-31->[03-31,06-30)的区间
                //绘制的坐标是区间的位置而非具体坐标值的位置
                IsInterregional = true,

                ShowGridLine = false,

                //不画边缘的坐标线
                IsGridLineClose = true,
            };

            lineSeries = new PolyLineSeriesVisual()
            {
                Name = "同比",

                BrushKey = BrushKeys.Yellow8,

                //获取同比
                SeriesType = QuoteFields.FinanceDataYearOnYear,

            };

            barSeries = new BarSeriesVisual()
            {
                Name = "数据",

                ShowData = true,

                BrushKey = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Cyan8, OpacityKeys.Opacity5),

                //柱图宽度
                BarWidth = new GridLength(0.5, GridUnitType.Star),

                SeriesType = QuoteFields.FinanceData

            };

            // Right-hand axis for the year-on-year line, with values shown as percentages.
            axisY = new ContinuousAxis(AxisPosition.Right)
            {
                ShowGridLine = true,

                SplitNum = 4,

                //将数值的小数格式转化成百分比
                ValueDisplayScheme = DisplayFormattingFactory.CreateSpecialSelfJudgementNumberScheme("{0:G4}%")
            };

            // Left-hand axis for the bars. It is hidden but still scales them, so the raw
            // statement values and the percentages each keep their own scale.
            axisYa = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,

                //展示的轴线强制为4条，否则按isscaleadapter计算
                SplitNum = 4,

                IsAxisShow = false,

                //精确判断数值格式
                ValueDisplayScheme = DisplayFormattingFactory.CreateSpecialSelfJudgementNumberScheme("{0:G4}")
            };

            // Every bar gets the same palette brush, whatever groups it belongs to.
            barSeries.Fill = groups => { return SolidColorBrushes.MakeOpacityBrushKey(IndexedPalette.IndexToBrushKey(9), OpacityKeys.Opacity5); };

            //Y轴序列分配
            AddYAxis(axisY);

            AddYAxis(axisYa);

            // Each series is bound to its own axis by ID: the line to the right-hand percentage
            // axis, the bars to the hidden left axis.
            lineSeries.YAxisIds = new List<int> { axisY.Id };

            barSeries.YAxisIds = new List<int> { axisYa.Id };

            data_value = new SeriesPacks.FinanceDataPack(barSeries, lineSeries);

            // Starts as BadSecurity; data_value.security stays unset until the setter accepts a
            // valid security.
            _security = Core.Security.BadSecurity;

            //添加X轴
            AddXAxis(axisX);

            //添加数据源
            AddSeriesPack(data_value);
           
            //定制模板 见FinaceDateTemplate.cs 源码
            ChartTemplate = new FinaceDateTemplate(this);

            //设置逆流水线接口
            AddResponsePipline(new YAxisSymmetry(axisY) { Type = lineSeries.SeriesType as QuoteField });

            //设置逆流水线接口
            AddResponsePipline(new YAxisHighLow(axisYa, BaseSource.Zero_With_Space) { Type = barSeries.SeriesType as QuoteField });

            // The two pipelines above are tied to their axes and to the series field each one
            // applies to, taken from the series' SeriesType.
            AddResponsePipline(new DataHeaderDefaultPipline());

            InteractionCanvas.DataToolTip.Tip.Behavior = ToolTipBehavior.None;
         
            OnStartup += FinanceData_OnStartup;

            OnMarketChanged += FinanceData_OnMarketChanged;

            Loaded += FinaceData_Loaded;
        }


        private void FinaceData_Loaded(object sender, RoutedEventArgs e)
        {
            var template = ChartTemplate as FinaceDateTemplate;

            var field_combobox = template.fieldtype;

            // WPF raises Loaded each time the control re-enters the visual tree. A filled field
            // box means the items and their handlers already exist, so returning here keeps them
            // from being added twice.
            if (field_combobox.Items.Count > 0)
            {
                //防止技术指标resize调试卡顿
                return;
            }

            //指标下拉的添加
            foreach (var field in dic[this.Name])
            {
                ComboBoxItem item = new ComboBoxItem();
                {
                    item.Content = field.GetFieldDisplayName();
                    item.Focusable = false;
                    item.IsTabStop = false;
                }

                // The display name is transformed the same way for the header and for the series,
                // e.g. "A(B)" becomes "A40B41", so the two keep matching. The header must be
                // renamed first, while the series still carries the old name that is used to find
                // its label.
                item.Selected += (s1, e1) =>
                {
                    //替换template header的旧名称
                    template.ModifyLabelName(data_value.SeriesVisuals.First().Name, field.GetFieldDisplayName().Replace("(", "40").Replace(")", "41"));

                    //替换指标对应的名称
                    data_value.SeriesVisuals.First().Name = field.GetFieldDisplayName().Replace("(", "40").Replace(")", "41");

                    //设置指标
                    data_value.fields = new List<QuoteField>() { field };

                    // The field is stored even while the control is hidden, so the next feed start
                    // requests it.
                    if (this.IsVisible == false)
                    {
                        return;
                    }

                    //指标改变 数据重新发送
                    this.RestartDataFeed();
                };

                field_combobox.Items.Add(item);
            }

            // Selecting index 0 raises the first item's Selected handler, which applies the
            // statement's first field as the default.
            field_combobox.SelectedIndex = 0;

            var interval_combobox = template.intervaltype;

            // Cleared before filling, though this point is reached only when the field box was
            // empty.
            interval_combobox.Items.Clear();

            //时间筛选下拉的添加
            foreach (string str in list)
            {
                ComboBoxItem item = new ComboBoxItem();
                {
                    item.Content = str;
                    item.Focusable = false;
                    item.IsTabStop = false;
                }

                item.Selected += (s1, e1) =>
                {
                    // The index of the chosen text decides the dates. Entry 0 requests all four
                    // quarter-end dates, 0331, 0630, 0930 and 1231; entries 1 to 4 each request
                    // one date, e.g. entry 2 gives only 0630.
                    switch (list.IndexOf(str))
                    {
                        case 0:

                            data_value.interval = new List<string>() { "0331", "0630", "0930", "1231" }; break;

                        case 1:

                            data_value.interval = new List<string>() { "1231" }; break;

                        case 2:

                            data_value.interval = new List<string>() { "0630" }; break;

                        case 3:

                            data_value.interval = new List<string>() { "0331" }; break;

                        case 4:

                            data_value.interval = new List<string>() { "0930" }; break;
                    }

                    if (this.IsVisible == false)
                    {
                        return;
                    }

                    //记录时间筛选，并最新
                    this.RestartDataFeed();
                };

                interval_combobox.Items.Add(item);
            }

            // Likewise applies the first entry, all four quarter-end dates, as the default.
            interval_combobox.SelectedIndex = 0;
        }




        public Security Security
        {
            set
            {
                // Null or bad securities are ignored, and one equal to the current security is
                // ignored so the feed is not restarted for nothing.
                if (value.IsNullOrBad())
                {
                    return;
                }

                if (value.Equals(_security))
                {
                    return;
                }

                // The pack is updated before the restart below so that the restart requests the
                // new security. When the control is hidden the feed is left alone, and the new
                // security is used on its next start.
                data_value.security = value;

                _security = value;

                if (this.IsVisible == true)
                {
                    this.StopDataFeed();

                    this.StartDataFeed();
                }
            }

            get
            {
                return _security;
            }
        }

        /// <summary>
        /// A market change restarts the feed only while the control is visible.
        /// </summary>
        private void FinanceData_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (this.IsVisible == true)
            {
                this.StopDataFeed();

                this.StartDataFeed();
            }
        }

        /// <summary>
        /// The trade time must be awaited and written into every IDatetimeSettable pack before
        /// StartAsync, so requests use it. Because the handler is async void, an exception here
        /// does not reach the code that raised OnStartup.
        /// </summary>
        async void FinanceData_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            var now = await BusinessDataExtension.RequestTradeTime();

            foreach (var item in packs)
            {
                if (item is IDatetimeSettable settable)
                {
                    settable.Datetime = now;
                }
            }

            await this.StartAsync(packs);
        }
    }
}
