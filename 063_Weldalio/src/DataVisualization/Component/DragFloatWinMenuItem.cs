/*
 * Toggles whether the side float window can be dragged, with the setting held in
 * TrendConfig.DragFloatWindow. When the menu opens, the check mark is copied from that setting. A
 * click writes the inverse of the shown mark back and raises NotifyHostEvent with the new value.
 * The item also listens on the event aggregator for FloatWindowType messages and re-raises the
 * current setting, so the host hears of changes made elsewhere. Most of the chart-component
 * members do nothing here.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class DragFloatWinMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        private string _HeaderTextKey = "Charting.SideWindowDragging";
        public Security security { get; set; } = Security.BadSecurity;
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public virtual ITrendOuterDataProvider trendDataCollection { get; set; }
        public virtual ICandleOuterDataProvider candleDataCollection { get; set; }
        public virtual ITickOuterDataProvider tickDataCollection { get; set; }
        public virtual IGetContainer Containers { get; set; }
        /// <summary>
        /// The list starts empty, so the component asks for no host events.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>();
        public bool IsNeedReverseNotify { get; set; } = true;
        public ComponentType componentType => ComponentType.DragFloatWinMenu;
        public IOuterDataProvider DataProvider { get; set; }
        public void RemoveComponent()
        {
        }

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
        public DragFloatWinMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += new RoutedEventHandler(DragFloatWinMenuItem_Click);
            SetResourceReference(StyleProperty, typeof(MenuItem));
            // Each instance makes its own subscription in its constructor.
            AggregatorInstance.EventAggregator.Subscribe<FloatWindowType>(FloatWindowTypeChanged);
        }

        private void FloatWindowTypeChanged(FloatWindowType floatWindowType)
        {
            // The message payload is not used; the current config value is sent instead.
            NotifyHostEvent?.Invoke(EventType.DragFloatWinMenu, this, new BoolArgs(TrendConfig.DragFloatWindow));
        }

        private void DragFloatWinMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "工具", "浮窗拖动" });
            // IsChecked was copied from the config when the menu opened, so its inverse is the
            // toggled setting.
            TrendConfig.DragFloatWindow = !IsChecked;
            NotifyHostEvent?.Invoke(EventType.DragFloatWinMenu, this, new BoolArgs(TrendConfig.DragFloatWindow));
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            base.IsChecked = TrendConfig.DragFloatWindow;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
        }

        public List<Weldalio.Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // This always returns an empty list, so the item contributes no quote fields.
            return new List<QuoteField>();
        }


        public void RegistComponent()
        {
        }
    }
}
