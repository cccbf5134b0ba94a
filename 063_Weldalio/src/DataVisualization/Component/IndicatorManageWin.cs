using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标管理: when the chart group asks for its indicator manager (OpenIndicatorManageWin, the group's
    /// ShowFuncEditor), a window lists the group's main-chart and deputy-chart indicators (its indicator
    /// buttons, IIndicatorManage) as check boxes; checking or clearing one switches the chart's indicator
    /// through its button, as a click on the button does. Closing the window tells the asker
    /// (IndicatorManageArgs.OnWindowClosed).
    /// </summary>
    public class IndicatorManageWin : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.IndicatorManagement;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.OpenIndicatorManageWin };

        private WeldalioWindow window;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.OpenIndicatorManageWin && e is IndicatorManageArgs args && args.indicatorManage != null)
            {
                Show(args);
            }
        }

        private void Show(IndicatorManageArgs args)
        {
            window?.Close();
            var panel = new StackPanel() { Margin = new Thickness(8) };
            AddGroup(panel, "IndexManager.MainIndex", args.indicatorManage.AllMainToggleBtnList);
            AddGroup(panel, "IndexManager.SubIndex", args.indicatorManage.AllDeputyToggleBtnList);
            window = new WeldalioWindow(false, false)
            {
                Content = new ScrollViewer() { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto },
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxHeight = 656,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current?.MainWindow,
            };
            window.SetTitleContentByKey("IndexManager.IndexManager");
            var shown = window;
            window.Closed += (s, e) =>
            {
                if (window == shown)
                {
                    window = null;
                }
                args.OnWindowClosed?.Invoke();
            };
            window.Show();
        }

        /// <summary>
        /// One group's title and a check box per visible indicator button, following the button.
        /// </summary>
        private static void AddGroup(Panel panel, string titleKey, List<ToggleButton> buttons)
        {
            panel.Children.Add(new TextBlock() { Margin = new Thickness(0, 4, 0, 4) }.SetTextKey(titleKey));
            var group = new WrapPanel() { MaxWidth = 480 };
            foreach (var button in buttons)
            {
                if (button.Visibility != Visibility.Visible)
                {
                    continue;
                }
                var box = new CheckBox()
                {
                    Content = button.Content ?? button.Tag,
                    IsChecked = button.IsChecked == true,
                    Margin = new Thickness(0, 2, 12, 2),
                };
                box.Click += (s, e) =>
                {
                    // The chart's button does the switching, so its checks (such as the main indicators' cap) hold.
                    button.IsChecked = box.IsChecked == true;
                    box.IsChecked = button.IsChecked == true;
                };
                group.Children.Add(box);
            }
            panel.Children.Add(group);
        }

        public void RegistComponent()
        {
            window?.Close();
        }

        public void RemoveComponent()
        {
            window?.Close();
        }
    }
}
