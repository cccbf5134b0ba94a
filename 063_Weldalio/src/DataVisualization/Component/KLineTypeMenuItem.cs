/*
 * Builds a chart context-menu entry whose submenu offers six chart styles (normal, solid,
 * American, baseline, line and area) and turns a pick into a stored setting, a WeldalioBratenor
 * action and a KLineTypeChanged notification to the host. Each click handler returns early when
 * its item is already checked. Otherwise it writes the style name under the show_kline_type
 * setting, sends the action and raises NotifyHostEvent. Check marks come from two sources:
 * CandleConfig.CurrentKLineType when the menu becomes visible, and the stored setting when
 * OnNotifyContextMenuOpening runs. Whichever of the two runs last decides the marks.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// A WPF MenuItem that also implements IChartFunction, so it carries the component members a
    /// chart host expects alongside its submenu.
    /// </summary>
    public class KLineTypeMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        /// <summary>
        /// None of these three forwarders checks for null, so reading or writing any of them before
        /// DataProvider is assigned throws NullReferenceException.
        /// </summary>
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Submenu entries, one per offered style; the visibility handler picks the current one by
        /// comparing each entry's Tag.
        /// </summary>
        ImageMenuItem NormalKLine, AverageKLine, SolidKLine, AmericanLine, BaseLineMap, LinearMap, AreaMap;

        string _HeaderTextKey;
        /// <summary>
        /// The setter stores the key and immediately passes it to set_header_text, so the header
        /// follows every assignment.
        /// </summary>
        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        /// <summary>
        /// Raised only by the click handlers, always with EventType.KLineTypeChanged, a null second
        /// argument and a KLineTypeChangedArgs naming the new style; with no subscriber the raise
        /// does nothing.
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        Security _security;
        /// <summary>
        /// Plain backing-field property; OnNotifyContextMenuOpening overwrites it each time the
        /// context menu opens.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set { _security = value; }
        }

        public KLineTypeMenuItem()
        {
            
            HeaderTextKey = _HeaderTextKey;
            NormalKLine = new ImageMenuItem("普通K线图","DrawingGroup.NormalKLine", Tag = KLineType.NormalKLine);
            SolidKLine = new ImageMenuItem("实心K线图", "DrawingGroup.SolidKLine", Tag = KLineType.SolidKLine);
            AmericanLine = new ImageMenuItem("美国线图", "DrawingGroup.AmericaKLine", Tag = KLineType.AmericanLine);
            BaseLineMap = new ImageMenuItem("基准线图","DrawingGroup.BaselineMap", Tag = KLineType.BaseLineMap);
            LinearMap = new ImageMenuItem("线形图", "DrawingGroup.LinearMap", Tag = KLineType.LinearMap);
            AreaMap = new ImageMenuItem("面积图", "DrawingGroup.AreaMap", Tag = KLineType.AreaMap);
            // The order of these Add calls is the order the styles appear in the submenu.
            Items.Add(NormalKLine);
            Items.Add(SolidKLine);
            Items.Add(AmericanLine);
            Items.Add(BaseLineMap);
            Items.Add(LinearMap);
            Items.Add(AreaMap);
            NormalKLine.Click += NormalKLine_Click;
            SolidKLine.Click += SolidKLine_Click;
            AmericanLine.Click += AmericanLine_Click;
            BaseLineMap.Click += BaseLineMap_Click;
            LinearMap.Click += LinearMap_Click;
            AreaMap.Click += AreaMap_Click;
            // Marks are recomputed on every show rather than on each click, so a click leaves the
            // marks as they are until the menu is shown again.
            this.IsVisibleChanged += KLineTypeMenuItem_IsVisibleChanged;
            // A dynamic resource reference keyed by the MenuItem type, so the default MenuItem
            // style applies and later changes to that resource are picked up.
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void KLineTypeMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible is handled; hiding the menu leaves the marks
            // unchanged.
            if ((bool)e.NewValue)
            {
                foreach(MenuItem ckb in Items)
                {
                    // Matching is by text: an item whose Tag is KLineType.AreaMap yields "AreaMap"
                    // and is checked only if CurrentKLineType also prints as "AreaMap". If the
                    // current type matches no item, every item ends up unchecked.
                    if(ckb.Tag.ToString() == CandleConfig.CurrentKLineType.ToString())
                    {
                        ckb.IsChecked = true;
                    }
                    else
                    {
                        ckb.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returning when already checked makes re-picking the current style a no-op: no setting
        /// write, no action and no host notification. The handler never sets IsChecked itself.
        /// </summary>
        private void NormalKLine_Click(object sender, RoutedEventArgs e)
        {
            if (NormalKLine.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.NormalKLine);
            // Persists the enum name, e.g. "NormalKLine", under the key that UpdateMenuItemChecked
            // reads back with Enum.TryParse, so the stored text must stay the exact enum name.
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.NormalKLine.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "普通K线图" });
            // Notifies the host last, after the setting and the action have been sent.
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        private void AverageKLine_Click(object sender, RoutedEventArgs e)
        {
            if (AverageKLine.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.AverageKLine);
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.AverageKLine.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "平均K线图" });
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        /// <summary>
        /// Same sequence as NormalKLine_Click, for the solid style.
        /// </summary>
        private void SolidKLine_Click(object sender, RoutedEventArgs e)
        {
            if (SolidKLine.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.SolidKLine);
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.SolidKLine.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "实心K线图" });
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        private void AmericanLine_Click(object sender, RoutedEventArgs e)
        {
            if (AmericanLine.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.AmericanLine);
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.AmericanLine.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "美国线图" });
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        private void BaseLineMap_Click(object sender, RoutedEventArgs e)
        {
            if (BaseLineMap.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.BaseLineMap);
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.BaseLineMap.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "基准线图" });
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        private void LinearMap_Click(object sender, RoutedEventArgs e)
        {
            if (LinearMap.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.LinearMap);
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.LinearMap.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "线形图" });
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        private void AreaMap_Click(object sender, RoutedEventArgs e)
        {
            if (AreaMap.IsChecked)
                return;
            var kline_changed_args = new KLineTypeChangedArgs(KLineType.AreaMap);
            personal_center.instance.SetValue("function_set/information/show_kline_type", KLineType.AreaMap.ToString(), true);
            WeldalioBratenor.Current.SendActionInPage(25042, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Click, BratenorBurying.Wan, new[] { "K线类型", "面积图" });
            NotifyHostEvent?.Invoke(EventType.KLineTypeChanged, null, kline_changed_args);
        }

        /// <summary>
        /// Stores the security for other code to read, then re-marks items from the stored setting
        /// rather than from CandleConfig.
        /// </summary>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;//方便别处获取当前secutiry
            UpdateMenuItemChecked();
        }

        #region IChartFunction
        /// <summary>
        /// Constant identifier that tells this component apart from other chart functions.
        /// </summary>
        public ComponentType componentType
        {
            get
            {
                return ComponentType.KLineTypeMenuItem;
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        /// <summary>
        /// Starts empty.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>();

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            
        }

        public void RemoveComponent()
        {
            
        }

        /// <summary>
        /// Returns a new empty list on every call, whatever isOnlySubQuotes is.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            
        }
        #endregion
        /// <summary>
        /// Sets at most one item to checked and clears none, so any item already checked stays
        /// checked. The visibility handler is the only code here that unchecks items.
        /// </summary>
        void UpdateMenuItemChecked()
        {
            var type = personal_center.instance.GetValue("function_set/information/show_kline_type");
            KLineType ktype;
            // Enum.TryParse without ignoreCase is case-sensitive and fails on null. "LinearMap"
            // checks LinearMap, while "linearmap" or a missing setting drops to the else branch.
            if (Enum.TryParse(type, out ktype))
            {
                switch (ktype)
                {
                    // The default label shares NormalKLine's body, so a numeric string that parses
                    // but names no enum member, such as "99", also checks NormalKLine.
                    case KLineType.NormalKLine:
                    default:
                        NormalKLine.IsChecked = true;
                        break;
                    case KLineType.AverageKLine:
                        if (AverageKLine != null)
                            AverageKLine.IsChecked = true;
                        break;
                    case KLineType.SolidKLine:
                        SolidKLine.IsChecked = true;
                        break;
                    case KLineType.AmericanLine:
                        AmericanLine.IsChecked = true;
                        break;
                    case KLineType.BaseLineMap:
                        BaseLineMap.IsChecked = true;
                        break;
                    case KLineType.LinearMap:
                        LinearMap.IsChecked = true;
                        break;
                    case KLineType.AreaMap:
                        AreaMap.IsChecked = true;
                        break;
                }
            }
            else
            {
                // An unreadable setting falls back to NormalKLine, the same style the default case
                // uses.
                ktype = KLineType.NormalKLine;
                NormalKLine.IsChecked = true;
            }
        }
    }
}
