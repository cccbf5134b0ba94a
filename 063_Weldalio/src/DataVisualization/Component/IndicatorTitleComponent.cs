using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标标题: the chart's indicator titles on its top bar (063's AllIndicatorTitlePanel), one
    /// IndicatorTitleContainer per indicator with its name and values as the chart group tells them
    /// (IndicatorTitleEvent); a Delete takes the indicator's title away. The titles' buttons (hide, set,
    /// edit, close) go back to the chart group as the container raises them.
    /// </summary>
    public class IndicatorTitleComponent : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.IndicatorTitle;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.IndicatorTitleEvent, EventType.SecurityChanged };

        private readonly AllIndicatorTitlePanel panel = new AllIndicatorTitlePanel();

        private readonly Dictionary<string, IndicatorTitleContainer> titles = new Dictionary<string, IndicatorTitleContainer>();

        private bool isPanelShown;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                panel.ClearChildren();
                titles.Clear();
                return;
            }
            if (type != EventType.IndicatorTitleEvent || !(e is IndicatorTitleEventArgs args) || string.IsNullOrEmpty(args.IndicatorKey))
            {
                return;
            }
            if (titles.TryGetValue(args.IndicatorKey, out var old))
            {
                panel.RemoveChild(old);
                titles.Remove(args.IndicatorKey);
            }
            if (args.OperationType == TitleOperationType.Delete && args.MainTitleArgs == null)
            {
                return;
            }
            ShowPanel();
            var title = new IndicatorTitleContainer(args.IndicatorKey, args.IsVisible, false, Containers.IsMini, false, false,
                (hostType, hostArgs) => NotifyHostEvent?.Invoke(hostType, this, hostArgs));
            title.AddChildren(new TextBlock() { Text = args.IndicatorName, Margin = new Thickness(2, 0, 4, 0) }.SetForegroundKey(BrushKeys.C1));
            foreach (var item in args.MainTitleArgs ?? new List<MainTitleArgs>())
            {
                var value = new TextBlock() { Text = item.TitleMsg, Margin = new Thickness(0, 0, 6, 0) };
                // A value that rose or fell takes the rise or fall colour, else its own.
                value.SetForegroundKey(item.IsRise == true ? BrushKeys.DataRise : item.IsRise == false ? BrushKeys.DataFall : item.TitleBrushKey ?? BrushKeys.C1);
                title.AddChildren(value);
            }
            panel.AddChild(title, Dock.Left);
            titles[args.IndicatorKey] = title;
        }

        private void ShowPanel()
        {
            if (!isPanelShown)
            {
                isPanelShown = true;
                Containers.GetElementMask().AddTopControl(panel, Dock.Top, true);
            }
        }

        public void RegistComponent()
        {
            panel.ClearChildren();
            titles.Clear();
        }

        public void RemoveComponent()
        {
            panel.ClearChildren();
            titles.Clear();
            if (isPanelShown)
            {
                Containers.GetElementMask().RemoveTopControl(panel);
                isPanelShown = false;
            }
        }
    }
}
