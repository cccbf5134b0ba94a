/*
 * Checkable menu entry that turns a limit-up coordinate axis on or off by raising
 * SetLimitUpDownCoordinate to the host. The checked state is kept in personal_center under
 * function_set/axis_type/limit_up_type. A click flips and saves it and asks for a replot, while a
 * SecurityChanged event rereads it and raises the event without a replot. Markets outside
 * IsSupport always get the axis switched off.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class LimitUpAxisMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        public IOuterDataProvider DataProvider { get; set; }
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }
        /// <summary>
        /// Only SecurityChanged is requested, and OnNotifyCustomizedEvent ignores every other type.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.SecurityChanged };
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public bool IsNeedReverseNotify { get; set; } = true;
        private string _HeaderTextKey = "Charting.LimitUpAxis";
        /// <summary>
        /// 标题文字的key值，ProductImplementer下的资源KEY，这个KEY指定的内容放到菜单中，在菜单中自动更新语言
        /// </summary>
        public string HeaderTextKey
        {
            get => _HeaderTextKey;
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public ComponentType componentType { get; } = ComponentType.LimitUpAxisMenuItem;

        public LimitUpAxisMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += LimitUpAxisMenuItem_Click;
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void LimitUpAxisMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25216, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "涨停板坐标" });
            IsChecked = !IsChecked;
            // bool.ToString stores "True" or "False"; readers lowercase the value before comparing
            // it with "true".
            Weldalio.Sdk.personal_center.instance.SetValue("function_set/axis_type/limit_up_type", IsChecked.ToString(), true);
            SetLimitUpCoordinate(IsChecked, true);
        }
        public Security security { get; set; } = Security.BadSecurity;
        /// <summary>
        /// These IChartFunction members do nothing here; GetQuotes returns a new empty list.
        /// </summary>
        public void RemoveComponent() { }
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes) { return new List<QuoteField>(); }
        public void RegistComponent() { }
        public void SetLimitUpCoordinate(bool isSet, bool isReplot)
        {
            // For supported markets the caller's flags pass through; otherwise IsSet is forced
            // false and IsReplot true, whatever the saved setting.
            if (IsSupport(security))
                NotifyHostEvent?.Invoke(EventType.SetLimitUpDownCoordinate, null, new LimitUpDownArgs() { IsSet = isSet, IsReplot = isReplot });
            else
                NotifyHostEvent?.Invoke(EventType.SetLimitUpDownCoordinate, null, new LimitUpDownArgs()
                { IsSet = false, IsReplot = true });
        }

        public void OnNotifyCustomizedEvent(EventType type, System.EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                // The new security is always stored; SetLimitUpCoordinate clears the axis when its
                // market is not supported.
                if (e is SecurityChangedArgs securityChangedArgs)
                {
                    security = securityChangedArgs.NewSecurity;
                    string configStr = Weldalio.Sdk.personal_center.instance.GetValue("function_set/axis_type/limit_up_type");
                    // Example: a saved "True" gives isSet true; replot is false here, unlike the
                    // click path.
                    SetLimitUpCoordinate(configStr.ToLower() == "true", false);
                }
            }
        }

        private bool IsSupport(Security sec)
        {
            // Ten markets qualify; the same test drives both the axis event and the item's
            // visibility.
            return sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShanghaiCDR, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.USTM);
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            // Disabled only when a trend collection exists and reports multi-status; a null
            // collection leaves it enabled.
            IsEnabled = DataProvider.trendDataCollection == null ? true : !DataProvider.trendDataCollection.IsMultiStatus() ? true : false;
            // The check mark is reloaded from the saved setting every time the menu opens.
            IsChecked = Weldalio.Sdk.personal_center.instance.GetValue("function_set/axis_type/limit_up_type").ToLower() == "true";
            Visibility = IsSupport(security) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
