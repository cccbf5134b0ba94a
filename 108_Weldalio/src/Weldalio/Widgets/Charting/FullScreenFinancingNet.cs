/*
 * Builds a chart of cumulative net financing purchases as bars over a date axis, with a value axis
 * on the right. The bar series is filled by an RZJEpack, and each bar is grouped by the sign of
 * its value so it can be coloured as rise, flat or fall. The chart's security lives in both
 * _security and the pack. Startup loads the packs, and a market or security change stops and
 * restarts the data feed, but only while the chart is visible.
 */
#region using
using System;
using System.Collections.Generic;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Context;
using Weldalio.Widgets.SeriesPacks;
using System.Windows;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.Templates;
using Weldalio.Context.Interface;
using Weldalio.Core;

#endregion
namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 融资累计净买入图形
    /// </summary>
    public class FullScreenFinancingNet : ChartPack, ISecuritySettable
    {
        private DateTimeAxis axisX;
        private BarSeriesVisual barSeries;
        private ContinuousAxis axisY;
        private RZJEpack rzjepack;


        /// <summary>
        /// The security currently charted. The Security setter writes it together with
        /// rzjepack.security, so the two must change as a pair.
        /// </summary>
        private Security _security;
        public FullScreenFinancingNet()
        {
            #region X轴时间
            axisX = new DateTimeAxis( AxisPosition.Bottom ){
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme( "{0:MM-dd}" ),
                IsInterregional = true,
                ShowGridLine = false,
                IsGridLineClose = true,
            };
            #endregion

            #region U线
            barSeries = new BarSeriesVisual() {
                Name = "融资（累计净买入）",
                ShowData = false,
                BarWidth = new GridLength(0.8, GridUnitType.Star)
            };
            #endregion

            #region 数据Y轴

            axisY = new ContinuousAxis( AxisPosition.Right ){
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme( "{0:G4}" ),
                SplitNum = 1,
            };
            #endregion

            // A default security is set before the pack is built, so the pack starts with the same
            // value that _security holds.
            _security = new Security("USHI",new Code("1A0001"));
            Name = "融资40累计净买入41";

            // Datetime is read from DataCenter.Current.ServerTimeV2 once, here. The Security
            // setter changes only the pack's security, not this time.
            rzjepack = new RZJEpack( barSeries )
            {
                security = _security,
                Datetime = DataCenter.Current.ServerTimeV2
            };

            #region 结构数据
            AddYAxis( axisY );
            AddXAxis( axisX );
            AddSeriesPack( rzjepack );
            #endregion

            #region 数据分组
            // All three groups share GroupName "RiseFall", and their conditions split on the sign
            // of y.Data. For example, 5 matches 涨, 0 matches 平 and -3 matches 跌. A null y matches
            // none of them.
            barSeries.AddGroup( new DataGroup() {
                GroupCondition = ( x, y ) => {
                    if( y != null)
                        return y.Data > 0;
                    return false;
                },
                Name = "涨",
                GroupName = "RiseFall",
            } );
            barSeries.AddGroup( new DataGroup() {
                GroupCondition = ( x, y ) => {
                    if( y != null)
                        return y.Data == 0;
                    return false;
                },
                Name = "平",
                GroupName = "RiseFall",
            } );
            barSeries.AddGroup( new DataGroup() {
                GroupCondition = ( x, y ) => {
                    if( y != null)
                        return y.Data < 0;
                    return false;
                },
                Name = "跌",
                GroupName = "RiseFall",
            } );
            #endregion

            #region SeriesVisual颜色样式
            // Reads the bar's group under the "RiseFall" key and maps the group name to a brush. A
            // bar that has no such group, such as one whose data was null, falls through to
            // BrushKeys.C1.
            barSeries.Fill = ( dataGroups ) => {
                if( dataGroups.ContainsKey( "RiseFall" )) {
                    var dg = dataGroups[ "RiseFall" ];
                    if( dg.Name == "跌" ) {
                        return BrushKeys.DataFall;
                    }
                    else if( dg.Name == "平" ) {
                        return BrushKeys.Orange6;
                    }
                    else if( dg.Name == "涨" ) {
                        return BrushKeys.DataRise;
                    }
                }
                return BrushKeys.C1;
            };
            #endregion

            #region 挂在右键菜单
            var template = new DefaultChartTemplate( this );
            ChartTemplate = template;
            #endregion

            #region 响应管线
            AddResponsePipline( new XAxisTimeLineBeginEnd( axisX ) );
            AddResponsePipline( new DataHeaderDefaultPipline() );
            // This is the only pipeline list of the three charts that adds YAxisSymmetry, and it
            // is tied to axisY.
            AddResponsePipline( new YAxisSymmetry( axisY ) );
            #endregion

            #region 注册事件
            OnStartup += FullScreenFinancingNet_OnStartup;
            OnMarketChanged += FullScreenFinancingNet_OnMarketChanged;
            #endregion
        }

        /// <summary>
        /// A hidden chart ignores market changes. A visible one stops and then restarts its feed so
        /// data is reloaded.
        /// </summary>
        private void FullScreenFinancingNet_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if( IsVisible == false )
                return;
            StopDataFeed();
            StartDataFeed();
        }

        /// <summary>
        /// Passes the packs supplied by the startup event straight to StartAsync.
        /// </summary>
        private async void FullScreenFinancingNet_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

        public Security Security {
            get => _security;
            set {
                // Null or bad values are ignored, and the current security stays in place.
                if (Security.IsNullOrBad(value))
                {
                    return;
                }
                // If the value equals the current security, the feed is not restarted.
                if (value.Equals(_security))
                {
                    //前后一样，不处理
                    return;
                }
                // The pack gets the new security before the feed is stopped, so any later
                // StartDataFeed uses the new value.
                rzjepack.security = value;
                _security = value;
                //目前这个图形只有一个套系
                StopDataFeed();
                // The feed was already stopped above, even when the chart is hidden. A hidden
                // chart therefore keeps no feed for the old security, and it is restarted only if
                // visible.
                if (!IsVisible)
                {
                    return;
                }
                StartDataFeed();
            }
        }

    }
}
