/*
 * Builds a line chart of Shanghai/Shenzhen-Hong Kong Stock Connect (陆股通) funds as a share of
 * circulating market value, over a date axis with a percentage axis on the right. An LGTRatioPack
 * fills the polyline series, and startup passes the packs to StartAsync. There is no security
 * property and no market-change handler, so the chart reloads only on startup.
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
#endregion
namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 陆股通资金图形
    /// </summary>
    public class FullScreenLgtMoneyRatio : ChartPack
    {
        private DateTimeAxis axisX;
        /// <summary>
        /// Holds a PolyLineSeriesVisual behind the LineSeriesVisual type. The same object is given
        /// to the pack.
        /// </summary>
        private LineSeriesVisual lineSeries;
        private ContinuousAxis axisY;
        private LGTRatioPack lgtratiopack;
        public FullScreenLgtMoneyRatio()
        {
            #region X轴时间
            axisX = new DateTimeAxis( AxisPosition.Bottom ){
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme( "{0:MM-dd}" ),
                IsInterregional = false,
                ShowGridLine = false,
                IsGridLineClose = true,
            };
            #endregion

            #region U线
            lineSeries = new PolyLineSeriesVisual() {
                Name = "陆股通资金（占比流通市值）",
                BrushKey = BrushKeys.Blue6
            };
            #endregion

            #region 数据Y轴
            axisY = new ContinuousAxis( AxisPosition.Right ){
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme( "{0:P02}" ),
                SplitNum = 2,
            };
            #endregion
            Name = "陆股通资金40占比流通市值41";

            // The pack is built without a security or time, unlike the net-purchase chart, which
            // sets both on its pack.
            lgtratiopack = new LGTRatioPack( lineSeries );

            #region 结构数据
            AddYAxis( axisY );
            AddXAxis( axisX );
            AddSeriesPack( lgtratiopack );
            #endregion

            #region 挂在右键菜单
            var template = new DefaultChartTemplate( this );
            ChartTemplate = template;
            #endregion

            #region 响应管线
            AddResponsePipline( new XAxisTimeLineBeginEnd( axisX ) );
            AddResponsePipline( new DataHeaderDefaultPipline() );
            #endregion

            #region 注册事件
            OnStartup += FullScreenLgtMoneyRatio_OnStartup;
            #endregion
        }

        /// <summary>
        /// Awaits StartAsync with the packs handed over by the startup event.
        /// </summary>
        private async void FullScreenLgtMoneyRatio_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

    }
}
