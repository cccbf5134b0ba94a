/*
 * Describes a chart that takes a security, contains visuals and exposes itself as a
 * FrameworkElement. It offers replots for the whole chart, its title, overlapping candle visuals
 * and main and vice custom indicators, holds a business pack, and adds or removes size-change
 * callbacks.
 */
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    public interface IChart : ISecurSettable, IChartContainer
    {
        FrameworkElement AsFrameworkElement();

        /// <summary>
        /// 重新显示图表
        /// </summary>
        void Replot();

        /// <summary>
        /// 图表业务
        /// </summary>
        IPack bussinessPack { set; get; }

        void TitleInfoReplot();

        void OverLapReplot(List<CandleVisual> visuals);

        void ReplotMainCustomIndicatorVisual();

        void ReplotViceCustomIndicatorVisual();

        /// <summary>
        /// 控件可见性
        /// </summary>
        bool IsVisible { get; }

        void SubscribeChartSizeChangedEvent(Action<IChart> chartSizeChangedEvent);

        void StopSubscribeChartSizeChangedEvent(Action<IChart> chartSizeChangedEvent);
    }

}
