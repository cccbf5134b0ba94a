using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Opens the indicator settings a chart group asks for (EventType.OpenIndicatorSettingDialog with the indicator's
    /// IndicatorInfoCollectionArgs): 063's SingleIndicatorsDialog in a window, one at a time. The dialog's changes and the
    /// window's close go back to the charts as the indicator's OnCurrentPeriodArgsChangeProxy (its parameters of the
    /// period changed), so the charts that show it recalculate it. One manager serves every chart (the factory's Instance).
    /// </summary>
    public class IndicatorSettingManager : IChartFunction
    {
        public static IndicatorSettingManager Instance { get; } = new IndicatorSettingManager();

        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.IndicatorSetting;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; } = true;
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public List<EventType> NeededEvents { get; set; } = new List<EventType> { EventType.OpenIndicatorSettingDialog };

        private WeldalioWindow _window;

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.OpenIndicatorSettingDialog && e is IndicatorInfoCollectionArgs args && args.IndicatorInfos?.Any() == true)
            {
                Show(args);
            }
        }

        private void Show(IndicatorInfoCollectionArgs args)
        {
            _window?.Close();
            IndicatorInfo indicator = args.IndicatorInfos.First();
            var dialog = new SingleIndicatorsDialog(args, (type, sender, e) => NotifyHostEvent?.Invoke(type, sender, e), () => _window?.Close());
            var window = new WeldalioWindow(false, false)
            {
                Width = 420,
                SizeToContent = SizeToContent.Height,
                Content = dialog,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = Application.Current.MainWindow
            };
            window.SetTitleContent(indicator.PackName);
            window.Closed += (sender, e) =>
            {
                if (_window == window)
                {
                    _window = null;
                }
                NotifyHostEvent?.Invoke(EventType.OnCurrentPeriodArgsChangeProxy, this, indicator);
            };
            _window = window;
            window.Show();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            IsNeedReverseNotify = true;
        }

        public void RemoveComponent()
        {
            _window?.Close();
        }
    }
}
