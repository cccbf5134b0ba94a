/*
 * Draws a security's net financing purchase as bars coloured by sign. Three data groups share the
 * RiseFall group name and sort each value into positive, zero or negative. The Fill callback maps
 * the group a bar falls in to a rise, flat or fall brush. The RZJEpack supplies the data; it
 * starts with a fixed default security and the server time read during construction, and a
 * security or market change restarts the feed.
 */
using Weldalio.Context;
using Weldalio.UI;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Sdk.Controls;
using Weldalio.Widgets.Templates;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Widgets.Charting
{
    public class FinancingNet : ChartPack, ISecuritySettable
    {
        DateTimeAxis axisX;

        BarSeriesVisual barSeries;

        ContinuousAxis axisY;

        Security _security;

        RZJEpack rzjepack;

        public FinancingNet()
        {
            // Interregional, so each bar is drawn at the position of its date's interval rather
            // than at the exact coordinate.
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",

                AxisBrushKey = BrushKeys.L2,

                GridLineBrushKey = BrushKeys.L2,

                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM-dd}"),

                IsInterregional = true,

                ShowGridLine = false,

                //不画边缘的坐标线
                IsGridLineClose = true,
            };

            barSeries = new BarSeriesVisual()
            {
                Name = "融资买入净额（前交易日）",

                ShowData = false,

                BarWidth = new GridLength(0.8, GridUnitType.Star),
            };

            // A single split on this axis, which the YAxisSymmetry pipeline registered below also
            // works on.
            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ShowGridLine = true,

                AxisBrushKey = BrushKeys.L2,

                GridLineBrushKey = BrushKeys.L2,

                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:G4}"),

                SplitNum = 1,
            };

            _security = new Security("USHI", new Code("1A0001"));

            base.Name = "融资净额";

            // Datetime is taken once here; the startup handler only calls StartAsync.
            rzjepack = new RZJEpack(barSeries) { security = _security, Datetime = DataCenter.Current.ServerTimeV2 };

            AddYAxis(axisY);

            AddXAxis(axisX);

            AddSeriesPack(rzjepack);

            // The three conditions split values at zero: 1.5 goes to this group, 0 to the next and
            // -2 to the last. Each group's Name is the string the Fill callback compares.
            barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = delegate (IVariable x, GalvoLin.Value<double> y)
                {
                    // The pattern match also fails for a null value, so a null falls into none of
                    // the three groups.
                    if (y is GalvoLin.Value<double> item)
                    {
                        if (item.Data > 0)
                        {
                            return true;
                        }
                    }

                    return false;
                },

                Name = "涨",

                GroupName = "RiseFall",
            });

            barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = delegate (IVariable x, GalvoLin.Value<double> y)
                {
                    if (y is GalvoLin.Value<double> item)
                    {
                        if (item.Data == 0)
                        {
                            return true;
                        }
                    }

                    return false;
                },

                Name = "平",

                GroupName = "RiseFall",
            });

            barSeries.AddGroup(new DataGroup()
            {
                GroupCondition = delegate (IVariable x, GalvoLin.Value<double> y)
                {
                    if (y is GalvoLin.Value<double> item)
                    {
                        if (item.Data < 0)
                        {
                            return true;
                        }
                    }

                    return false;
                },

                Name = "跌",

                GroupName = "RiseFall",
            });

            //按分组条件确定柱子的颜色
            barSeries.Fill = groups => {

                // Fill looks up the bar's group under the GroupName used above. If there is no
                // RiseFall entry, or its name is not one of the three, the neutral C1 brush is
                // returned.
                if (groups.ContainsKey("RiseFall"))
                {
                    DataGroup group = groups["RiseFall"];
                    // These strings must match the group Names exactly; if a group is renamed here
                    // but not above, its bars are coloured C1.
                    if (group.Name == "跌")
                    {
                        return BrushKeys.DataFall;
                    }
                    else if (group.Name == "平")
                    {
                        return BrushKeys.Orange6;
                    }
                    else if (group.Name == "涨")
                    {
                        return BrushKeys.DataRise;
                    }
                }

                return BrushKeys.C1;
            };

            DefaultChartTemplate chartTemplate = new DefaultChartTemplate(this);

            ChartTemplate = chartTemplate;

            // The begin/end pipeline is tied to the time axis and the symmetry pipeline to the
            // value axis.
            AddResponsePipline(new XAxisTimeLineBeginEnd(axisX));

            AddResponsePipline(new DataHeaderDefaultPipline());

            AddResponsePipline(new YAxisSymmetry(axisY));

            OnMarketChanged += FinancingNet_OnMarketChanged;

            OnStartup += FinancingNet_OnStartup;
       
        }

        //数据源初始化
        async void FinancingNet_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await this.StartAsync(packs);
        }

        ///不同市场引导不同市场数据
        private void FinancingNet_OnMarketChanged(ChartPack arg1, string arg2)
        {
            // A market change restarts the feed only while the control is visible.
            if (this.IsVisible == true)
            {
                this.RestartDataFeed();
            }
        }

        public Security Security
        {
            set
            {
                if (value.IsNullOrBad())
                {
                    return;
                }

                if (value.Equals(_security))
                {
                    return;
                }

                rzjepack.security = value;

                _security = value;

                // The feed is stopped even when the control is hidden, and started again only if
                // it is visible.
                this.StopDataFeed();

                if(this.IsVisible == false)
                {
                    return;
                }

                this.StartDataFeed();
            }

            get
            {
                return _security;
            }
        }
    }
}
