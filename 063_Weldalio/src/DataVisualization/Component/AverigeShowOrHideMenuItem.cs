/*
 * Context-menu item that toggles whether moving-average lines are shown, with a header that
 * follows the reported state. A click only raises NotifyHostEvent with AVERAGELINE_SHOW_OR_HIDE.
 * The header changes later, when OnNotifyCustomizedEvent receives the same event type with a
 * BoolArgs. It switches to the hide text when IsTrue is set and to the show text otherwise. The
 * IChartFunction data members forward to DataProvider. Registration and removal have no effect,
 * and GetQuotes returns an empty list.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

using System.Windows;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace Weldalio.DataVisualization.Component
{
    public class AverigeShowOrHideMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// 表示，当前的右键菜单状态下的股票
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Starts with the show text, the same text that the false case in OnNotifyCustomizedEvent
        /// selects.
        /// </summary>
        private string _HeaderTextKey = "Charting.ShowMaLine";
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        /// <summary>
        /// 声明的类型
        /// </summary>
        public ComponentType componentType { get; } = ComponentType.ShowOrHideAverageLine;

        /// <summary>
        /// 事件回调处理函数
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// The only event type that OnNotifyCustomizedEvent handles.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType> { EventType.AVERAGELINE_SHOW_OR_HIDE };

        /// <summary>
        /// 一个数据提供器。
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public AverigeShowOrHideMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += AverigeShowOrHideMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void AverigeShowOrHideMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The header is not changed here. It is updated only when the state comes back through
            // OnNotifyCustomizedEvent, so the header follows the reported state rather than the
            // click.
            NotifyHostEvent?.Invoke(EventType.AVERAGELINE_SHOW_OR_HIDE, null, null);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void RemoveComponent()
        {
            return;
        }

        /// <summary>
        /// 获取报价返回值
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            List<QuoteField> fields = new List<QuoteField>();
            return fields;
        }

        public void RegistComponent()
        {
            return;
        }

        /// <summary>
        /// 每次显示头部菜单的时只修改security
        /// 具体是否相同以及更新，在事件接口里面做
        /// </summary>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.AVERAGELINE_SHOW_OR_HIDE)
            {
                // Any argument other than a BoolArgs makes this cast null, so the event must carry
                // a BoolArgs.
                var boolArg = e as BoolArgs;
                // For example, IsTrue true selects Charting.HideMaLine and false selects
                // Charting.ShowMaLine. The setter then refreshes the displayed header.
                HeaderTextKey = boolArg.IsTrue ? "Charting.HideMaLine" : "Charting.ShowMaLine";
                return;
            }
        }
    }
}
