/*
 * Checkable menu entry that overlays a K-line indicator on the trend chart through
 * trendKLineHandler, which holds the saved checked and visible flags. Unchecking clears and saves
 * at once. Checking opens a modal window hosting the OverIndicator widget, and its Closing handler
 * writes the state back, saves through UpdateXmlDocument and calls SetTrendTitle. SetTrendTitle
 * raises the overlap or cancel event to the host with a title naming the current main indicator.
 * The explicit IChartFunction collections read and write through DataProvider.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 总览-K线指标
    /// </summary>
    public class OverIndicatorMenuItem : MenuItem, IMenuItem,IChartFunction, ITrendOverIndicatorFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public Core.Security security { get; set; } = Core.Security.BadSecurity;
        public IGetContainer Containers { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        
        /// <summary>
        /// Loaded, the click handler and SetTrendTitle all use this handler, so it has to be
        /// assigned before the item loads.
        /// </summary>
        public ITrendOverIndicator trendKLineHandler { get; set; }
        public ComponentType componentType { get; } = ComponentType.OverIndicatorMenuItem;
        /// <summary>
        /// No events are requested, and OnNotifyCustomizedEvent does nothing.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { };
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        private string _headerTextKey = "Common.Module.OverIndicator";

        /// <summary>
        /// 标题文字的key值，ProductImplementer下的资源KEY，这个KEY指定的内容放到菜单中，在菜单中自动更新语言
        /// </summary>
        public string HeaderTextKey
        {
            get => _headerTextKey;
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }

        public OverIndicatorMenuItem()
        {
            IsNeedReverseNotify = true;
            HeaderTextKey = _headerTextKey;
            Click += OverIndicatorMenuItem_Click;
            SetResourceReference(StyleProperty, typeof(MenuItem));
            Loaded += OverIndicatorMenuItem_Loaded;
        }
        private void OverIndicatorMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The initial check state comes from the handler once the item is loaded.
            IsChecked = trendKLineHandler.OverIndicatorChecked;
        }
        /// <summary>
        /// 菜单项的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverIndicatorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(24925, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "指标叠加" });
            // Uncheck path with no dialog; SetTrendTitle then sends CancelTrendKLineOverlaping
            // because IsChecked is already false.
            if (IsChecked)
            {
                IsChecked = false;
                trendKLineHandler.OverIndicatorChecked = false;
                trendKLineHandler.UpdateXmlDocument();
                SetTrendTitle();
                return;
            }

            // IsChecked was false here, so this sets it true before the dialog opens; Closing
            // copies the value into the handler.
            IsChecked = !IsChecked;
            var noteWindow = new WeldalioWindow(true, false)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Width = 500,
                Height = 360
            };
                
            noteWindow.EnableEscapeQuit();
            noteWindow.SetTitleContentByKey(HeaderTextKey);
            noteWindow.HideMaxAndMinBtn();
            var widget = ModuleHost.CreateWidget(WidgetKeys.OverIndicator);
            noteWindow.Content = widget;
            noteWindow.Loaded += (object name, RoutedEventArgs ef) =>
            {
                noteWindow.CaptionBar.Title.Padding = new Thickness(12, 5, 0, 5);
            };
            // Runs however the window is closed, including Escape; it marks the overlay visible
            // and saves the item's current IsChecked.
            noteWindow.Closing += (object name, CancelEventArgs ef) =>
            {
                trendKLineHandler.OverIndicatorVisible = true;
                trendKLineHandler.OverIndicatorChecked = IsChecked;
                trendKLineHandler.UpdateXmlDocument();
                SetTrendTitle();
            };
            // ShowDialog blocks, so the click handler returns only after Closing has run.
            noteWindow.ShowDialog();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e) { }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // Hidden only for Shenzhen and Shanghai B-share markets; the stored security becomes
            // the key of the overlap data in SetTrendTitle.
            this.Visibility = (security.Market == Markets.ShenzhenStockB || security.Market == Markets.ShanghaiStockB) ? Visibility.Collapsed : Visibility.Visible;
            this.period = period;
            this.security = security;
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }

        public void RemoveComponent()
        {
        }

        /// <summary>
        /// 总览标题显示指标的名称
        /// </summary>
        public void SetTrendTitle()
        {
            // Only "BOLL" and "均线" are named; any other indicator, or null when none is checked,
            // shows as "--".
            string currentIndicator = IndexConfigs.GetCheckedMainIndicator().FirstOrDefault();
            if(currentIndicator != "BOLL" && currentIndicator !="均线")
            {
                currentIndicator = "--";
            }
            // Example: checked with BOLL sends TrendKLineOverlaping with the title "K线指标:BOLL";
            // OverlapLineHide is the inverse of the handler's OverIndicatorVisible.
            NotifyHostEvent?.Invoke(IsChecked ? EventType.TrendKLineOverlaping : EventType.CancelTrendKLineOverlaping, this,
                new VarityOverlappingEventArgs(true, new List<Core.Security> { security},
                new Dictionary<Core.Security, OverlapDetail> { { security, new OverlapDetail { TitleMsg = new List<string> { $"K线指标:{currentIndicator}" }, BrushKey = BrushKeys.Gray8, OverlapLineHide = !trendKLineHandler.OverIndicatorVisible } } },
                    Core.Security.BadSecurity, true));
        }

        private Period period { get; set; }
    }
}
