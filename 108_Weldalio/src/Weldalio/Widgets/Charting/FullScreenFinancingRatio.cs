/*
 * Builds a line chart of the financing balance as a share of circulating market value, over a date
 * axis with a percentage axis on the right. An RZYERatioPack fills the polyline series, and
 * startup hands the packs to StartAsync. There is no security property and no market-change
 * handler here, so the chart shows whatever the pack loads at startup.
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
    /// 融资余额图形
    /// </summary>
    public class FullScreenFinancingRatio : ChartPack
    {
        private DateTimeAxis axisX;
        /// <summary>
        /// Declared as LineSeriesVisual but assigned a PolyLineSeriesVisual. The same instance is
        /// handed to the pack, so the pack's data reaches this series.
        /// </summary>
        private LineSeriesVisual lineSeries;
        private ContinuousAxis axisY;
        private RZYERatioPack rzratiopack;
        public FullScreenFinancingRatio()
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
                Name = "融资余额（占比流通市值）",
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
            Name = "融资余额40占比流通市值41";

            // The pack gets no security or Datetime here, unlike RZJEpack in the net-purchase
            // chart.
            rzratiopack = new RZYERatioPack( lineSeries );

            #region 结构数据
            AddYAxis( axisY );
            AddXAxis( axisX );
            AddSeriesPack( rzratiopack );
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
            OnStartup += FullScreenFinancingRatio_OnStartup;
            #endregion
        }

        /// <summary>
        /// Starts loading only once the startup event supplies the packs.
        /// </summary>
        private async void FullScreenFinancingRatio_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            await StartAsync(packs);
        }

    }
}
