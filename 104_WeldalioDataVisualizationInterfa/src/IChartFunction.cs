using Weldalio.Core;
using System;
using System.Collections.Generic;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Contract for a chart component: its type, the events it listens for, its data and
    /// containers, and how it registers and removes itself.
    /// </summary>
    public interface IChartFunction
    {
        /// <summary>
        /// 组件类型（对应到指标组件类型）
        /// </summary>
        ComponentType componentType { get; }

        /// <summary>
        /// 外部通知宿主通知事件
        /// </summary>
        event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 是否需要反向通知
        /// </summary>
        bool IsNeedReverseNotify { set; get; }

        IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 走势图时的数据集合
        /// </summary>
        ITrendOuterDataProvider trendDataCollection { get; set; }

        /// <summary>
        /// 蜡烛图时的数据集合
        /// </summary>
        ICandleOuterDataProvider candleDataCollection { get; set; }

        /// <summary>
        /// Tick图时的数据集合
        /// </summary>
        ITickOuterDataProvider tickDataCollection { get; set; }

        /// <summary>
        /// 组件容器相关
        /// </summary>
        IGetContainer Containers { get; set; }

        /// <summary>
        /// 关注的事件类型
        /// </summary>
        List<EventType> NeededEvents { get; set; }


        /// <summary>
        /// 响应各种通知
        /// </summary>
        /// <param name="type">通知类型</param>
        /// <param name="e">通知的消息详情</param>
        void OnNotifyCustomizedEvent(EventType type, EventArgs e);
        /// <param name="isOnlySubQuotes">true时，只需要附图所需要的数据，不需要主图的；false,则相反</param>
        List<QuoteField> GetQuotes(bool isOnlySubQuotes);
        void RegistComponent();
        void RemoveComponent();
    }
}
