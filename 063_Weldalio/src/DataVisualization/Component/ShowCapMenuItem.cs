/*
 * A K-line context-menu item with six sub-items that set how many price gaps the candle chart
 * shows: one to five, or none. The choice is stored in CandleConfig.CandleGapType. Each sub-item
 * carries its GapType in Tag, and when the menu becomes visible the sub-item whose tag matches the
 * stored value is checked while the others are unchecked. A click stores the chosen type, reports
 * the action with a label that depends on isTool, and publishes the new GapType through the event
 * aggregator. The item is hidden on the trend period.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;

namespace Weldalio.DataVisualization.Component
{
    public class ShowCapMenuItem : MenuItem, IMenuItem
    {
        #region fields

        private string _HeaderTextKey = "Charting.CapShow";

        #endregion

        public Security security { get; set; } = Security.BadSecurity;

        public ShowCapMenuItem()
        {
            // The sub-item fields are created by their initializers before this constructor body
            // runs, so they already exist here even though they are declared further down.
            HeaderTextKey = _HeaderTextKey;
            show_one_cap.set_header_text("ChartSetting.Gap1");
            show_two_cap.set_header_text("ChartSetting.Gap2");
            show_three_cap.set_header_text("ChartSetting.Gap3");
            show_four_cap.set_header_text("ChartSetting.Gap4");
            show_five_cap.set_header_text("ChartSetting.Gap5");
            show_hide_cap.set_header_text("ChartSetting.Gap0");
            // The order of adding sets the order shown: one to five, then hide.
            this.Items.Add(show_one_cap);
            this.Items.Add(show_two_cap);
            this.Items.Add(show_three_cap);
            this.Items.Add(show_four_cap);
            this.Items.Add(show_five_cap);
            this.Items.Add(show_hide_cap);
            show_one_cap.Click += Show_one_cap_Click;
            show_two_cap.Click += Show_two_cap_Click;
            show_three_cap.Click += Show_three_cap_Click;
            show_four_cap.Click += Show_four_cap_Click;
            show_five_cap.Click += Show_five_cap_Click;
            show_hide_cap.Click += Show_hide_cap_Click;
            // Check marks are refreshed when the item is shown, not when it is clicked, so a
            // change to CandleConfig.CandleGapType made elsewhere also shows up.
            this.IsVisibleChanged += ShowCapMenuItem_IsVisibleChanged;
            this.SetResourceReference(MenuItem.StyleProperty, typeof(MenuItem));
        }

        #region 子菜单项

        /// <summary>
        /// The visibility handler reads these tags back with a hard cast to GapType, so every entry
        /// in Items must carry a GapType tag.
        /// </summary>
        MenuItem show_one_cap = new MenuItem {Tag = GapType.One};
        MenuItem show_two_cap = new MenuItem {Tag = GapType.Two};
        MenuItem show_three_cap = new MenuItem {Tag = GapType.Three};
        MenuItem show_four_cap = new MenuItem {Tag = GapType.Four};
        MenuItem show_five_cap = new MenuItem {Tag = GapType.Five};
        MenuItem show_hide_cap = new MenuItem {Tag = GapType.None};

        private void ShowCapMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the item turns visible; hiding leaves the checks as they were. For
            // example, with the stored type Three, only the third sub-item gets checked.
            if ((bool) e.NewValue)
            {
                foreach (MenuItem item in Items)
                {
                    item.IsChecked = (GapType) item.Tag == CandleConfig.CandleGapType;
                }
            }
        }

        private void Show_one_cap_Click(object sender, RoutedEventArgs e)
        {
            // The value is stored before publishing, so the published argument is the new type.
            // All six handlers follow this order and differ only in the type they set and the
            // report label.
            CandleConfig.CandleGapType = GapType.One;
            WeldalioBratenor.Current.SendActionNew(25206,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "缺口显示", "显示1个");
            AggregatorInstance.EventAggregator.Publisher(CandleConfig.CandleGapType);
        }

        private void Show_two_cap_Click(object sender, RoutedEventArgs e)
        {
            CandleConfig.CandleGapType = GapType.Two;
            WeldalioBratenor.Current.SendActionNew(25206,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "缺口显示", "显示2个");
            AggregatorInstance.EventAggregator.Publisher(CandleConfig.CandleGapType);
        }

        private void Show_three_cap_Click(object sender, RoutedEventArgs e)
        {
            CandleConfig.CandleGapType = GapType.Three;
            WeldalioBratenor.Current.SendActionNew(25206,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "缺口显示", "显示3个");
            AggregatorInstance.EventAggregator.Publisher(CandleConfig.CandleGapType);
        }

        private void Show_four_cap_Click(object sender, RoutedEventArgs e)
        {
            CandleConfig.CandleGapType = GapType.Four;
            WeldalioBratenor.Current.SendActionNew(25206,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "缺口显示", "显示4个");
            AggregatorInstance.EventAggregator.Publisher(CandleConfig.CandleGapType);
        }

        private void Show_five_cap_Click(object sender, RoutedEventArgs e)
        {
            CandleConfig.CandleGapType = GapType.Five;
            WeldalioBratenor.Current.SendActionNew(25206,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "缺口显示", "显示5个");
            AggregatorInstance.EventAggregator.Publisher(CandleConfig.CandleGapType);
        }

        private void Show_hide_cap_Click(object sender, RoutedEventArgs e)
        {
            CandleConfig.CandleGapType = GapType.None;
            WeldalioBratenor.Current.SendActionNew(25206,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "K线", isTool ? "工具" : "右键菜单", "缺口显示", "隐藏");
            AggregatorInstance.EventAggregator.Publisher(CandleConfig.CandleGapType);
        }

        #endregion

        #region IMenuItem 实现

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
        /// Chooses between the tool label and the right-click menu label in the report sent by each
        /// sub-item click.
        /// </summary>
        public bool isTool { set; get; }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            // The trend period collapses the item; every other period, such as day, shows it.
            this.Visibility = period.Equals(Periods.trend) ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
