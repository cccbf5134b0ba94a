/*
 * Adds a chart context-menu entry for the trade price cage, with three exclusive options:
 * auto-hide, always show and always hide. The choice is stored in
 * ChartConfig.Instance.TradeOperation.showPriceCageType. A fourth entry opens an introduction
 * dialog. When the menu opens, the check marks are synced from the config and the entry is shown
 * only for markets that IsOneOfShanghaiShenzhenStockA accepts. Each option click writes the
 * config, sends a tracking action, moves the check mark and raises NotifyHostEvent with
 * PriceCageArgs. InitConfig raises the same event from the stored setting, with IsInit set.
 */
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using static Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.DataVisualization.Component
{
    public class TradePriceCageMenuItem : MenuItem, IMenuItem, IChartFunction, ITrendPriceCage
    {
        public string HeaderTextKey {
            get => _HeaderTextKey;
            // Setting the key also applies it as the visible header text through set_header_text.
            set { _HeaderTextKey = value; this.set_header_text(value); }
        }
        private string _HeaderTextKey = "Charting.TradePriceCage";

        MenuItem tradePriceCageAutoHide = new MenuItem();
        MenuItem tradePriceCageShow = new MenuItem();
        MenuItem tradePriceCageHide = new MenuItem();
        /// <summary>
        /// Holds only the three exclusive options. The introduction entry is left out, so
        /// HandleMenuItemChecked never checks it.
        /// </summary>
        readonly List<MenuItem> MenuList = new List<MenuItem>();
        public bool IsNeedReverseNotify { get; set; } = true;
        public void OnNotifyContextMenuOpening(Core.Security security, Core.Period period)
        {
            // The check mark is rebuilt from the saved config each time the menu opens, so a
            // change made elsewhere shows up on the next opening.
            ShowPriceCageType showType = ChartConfig.Instance.TradeOperation.showPriceCageType;
            if (showType == ShowPriceCageType.AutoHide)
            {
                HandleMenuItemChecked(tradePriceCageAutoHide);
            }
            else if (showType == ShowPriceCageType.Show)
            {
                HandleMenuItemChecked(tradePriceCageShow);
            }
            else
            {
                HandleMenuItemChecked(tradePriceCageHide);
            }
            foreach (var item in Items)
            {
                var menu = item as IMenuItem;
                // The null-conditional skips children that don't implement IMenuItem, such as the
                // Separator.
                menu?.OnNotifyContextMenuOpening(security, period);
            }
            // Visibility is set last, after the check marks, and depends only on the security's
            // market.
            Visibility = MarketTypeExtension.IsOneOfShanghaiShenzhenStockA(security.Market) ? Visibility.Visible : Visibility.Collapsed;
        }

        

        public ComponentType componentType { get; } = ComponentType.TradePriceCage;
        /// <summary>
        /// Only right-button-menu events are requested, which is how OnNotifyContextMenuOpening
        /// gets called.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.RightButtonMenu };

        public TradePriceCageMenuItem()

        {
            HeaderTextKey = _HeaderTextKey;
            SetResourceReference(StyleProperty, typeof(MenuItem));
            MenuItem tradePriceCageTextMenuItem = new MenuItem(); 
            MenuList.Add(tradePriceCageAutoHide);
            MenuList.Add(tradePriceCageShow);
            MenuList.Add(tradePriceCageHide);
            tradePriceCageAutoHide.set_header_text("Charting.TradePriceCageAutoHide");
            tradePriceCageShow.set_header_text("Charting.TradePriceCageShow");
            tradePriceCageHide.set_header_text("Charting.TradePriceCageHide");
            tradePriceCageTextMenuItem.set_header_text("Charting.TradePriceCageText");
            Items.Add(tradePriceCageAutoHide);
            Items.Add(tradePriceCageShow);
            Items.Add(tradePriceCageHide);
            Items.Add(new Separator());
            Items.Add(tradePriceCageTextMenuItem);
            HeaderTextKey = _HeaderTextKey;
            // The options hook PreviewMouseDown rather than Click, so a handler runs on the press
            // itself and for any mouse button.
            tradePriceCageAutoHide.PreviewMouseDown += Acution_auto_hide_Click;
            tradePriceCageShow.PreviewMouseDown += Acution_show_Click;
            tradePriceCageHide.PreviewMouseDown += Acution_hide_Click;
            tradePriceCageTextMenuItem.PreviewMouseDown += TradePriceCageTextClick;
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        /// <summary>
        /// The object type lets the event sender be passed straight in. A non-MenuItem sender
        /// changes nothing, and a MenuItem outside MenuList clears all three checks.
        /// </summary>
        private void HandleMenuItemChecked(Object sender)
        {
            MenuItem item = sender as MenuItem;
            if (item is not null)
            {
                foreach (var menu in MenuList)
                {
                    // Compares by reference, so at most one option ends up checked.
                    menu.IsChecked = menu == item;
                }
            }
        }
        void TradePriceCageTextClick(object sender, RoutedEventArgs e)
        {
            // The string array is the menu path recorded with the action, ending in the name of
            // this entry.
            WeldalioBratenor.Current.SendActionNew(25205, NoneKey, LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "交易价格笼子", "价格笼子功能介绍" });
            ShowIntroduceWindow();
        }
        void Acution_auto_hide_Click(object sender, RoutedEventArgs e)
        {
            ChartConfig.Instance.TradeOperation.showPriceCageType = ShowPriceCageType.AutoHide;
            WeldalioBratenor.Current.SendActionNew(25205, NoneKey, LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "交易价格笼子", "登录交易自动显示" });
            HandleMenuItemChecked(sender);
            // Auto-hide maps to IsAutoOpen true and IsOpen true. Always show maps to false and
            // true, and always hide to false and false. InitConfig uses the same mapping.
            NotifyHostEvent?.Invoke(EventType.PriceCageSettingChanged, null, new PriceCageArgs() { IsAutoOpen = true, IsOpen = true, IsInit = false });
        }
        void Acution_show_Click(object sender, RoutedEventArgs e)
        {
            ChartConfig.Instance.TradeOperation.showPriceCageType = ShowPriceCageType.Show;
            WeldalioBratenor.Current.SendActionNew(25205, NoneKey, LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "交易价格笼子", "始终显示" });
            HandleMenuItemChecked(sender);
            NotifyHostEvent?.Invoke(EventType.PriceCageSettingChanged, null, new PriceCageArgs() { IsAutoOpen = false, IsOpen = true, IsInit = false });
        }
        void Acution_hide_Click(object sender, RoutedEventArgs e)
        {
            ChartConfig.Instance.TradeOperation.showPriceCageType = ShowPriceCageType.Hide;
            WeldalioBratenor.Current.SendActionNew(25205, NoneKey, LeftButtonDown, new string[] { "个股", "图表", "分时", "右键菜单", "交易价格笼子", "始终隐藏" });
            HandleMenuItemChecked(sender);
            NotifyHostEvent?.Invoke(EventType.PriceCageSettingChanged, null, new PriceCageArgs() { IsAutoOpen = false, IsOpen = false, IsInit = false });
        }
        void ShowIntroduceWindow()
        {
            // A ColorSettingWindow is reused as a plain dialog titled with the introduction key,
            // holding one star row and one star column.
            var dialog = new ColorSettingWindow("Charting.TradePriceCageText");
            dialog.AddColumnDefinitions(100.0, GridUnitType.Star);
            dialog.AddRowDefinitions(100.0, GridUnitType.Star);
            var panel = new DockPanel()
            {
                Margin = new Thickness(-8.0)
            };
            var textBox = new WeldalioTextField
            {
                Width = 420,
                Height = 500,
                FontSize = 14,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                BorderThickness = new Thickness(0),
                TextWrapping = TextWrapping.Wrap,
                IsReadOnly = true
            };
            textBox.SetForegroundKey(Weldalio.UI.BrushKeys.Gray8);
            panel.AddChild(textBox, Dock.Top);
            dialog.AddElement(panel, 0, 0);
            // The text is read from a file under the application base folder. If the file is
            // missing, the dialog still opens with an empty, read-only box.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules\\document\\PriceCageTip.txt");
            if (File.Exists(path))
            {
                string content = File.ReadAllText(path, Encoding.Default);
                // The file content goes through the current-language lookup before it is shown.
                textBox.Text = Theme.Languages.GetCurrentLanguageText(content, false, false);
            }
            var okButton = new WeldalioPrimaryButton
            {
                ContentKey = "Common.DialogOK",
                Margin = new Thickness(12, 0, 12, 0),
            };
            // OK and Cancel both just close the dialog, and the result is not read afterwards.
            okButton.Click += (sender1, e1) => { dialog.CloseDialog(true); };
            var cancelButton = new WeldalioSecondaryButton
            {
                ContentKey = "Common.DialogCancel",
                Margin = new Thickness(0, 0, 12, 0),
                MinWidth = 60

            };
            cancelButton.Click += (sender1, e1) => { dialog.CloseDialog(false); };
            dialog.AddButton(cancelButton, Dock.Right);
            dialog.AddButton(okButton, Dock.Right);
            dialog.ShowDialog();
        }

        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public void RemoveComponent()
        {
        }

        public List<Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // A new empty list is returned, so this component asks for no quote fields.
            return new List<Core.QuoteField>();
        }

        public void RegistComponent()
        {
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
        }


        /// <summary>
        /// Run at setup to push the stored setting to the host. IsInit true lets the receiver tell
        /// this apart from a user's click.
        /// </summary>
        public void InitConfig()
        {
            ShowPriceCageType showPriceCageType = ChartConfig.Instance.TradeOperation.showPriceCageType;
            if (showPriceCageType == ShowPriceCageType.AutoHide)
            {
                NotifyHostEvent?.Invoke(EventType.PriceCageSettingChanged, null, new PriceCageArgs() { IsAutoOpen = true, IsOpen = true, IsInit = true });
            }
            else if (showPriceCageType == ShowPriceCageType.Show)
            {
                NotifyHostEvent?.Invoke(EventType.PriceCageSettingChanged, null, new PriceCageArgs() { IsAutoOpen = false, IsOpen = true , IsInit = true});
            }
            else
            {
                NotifyHostEvent?.Invoke(EventType.PriceCageSettingChanged, null, new PriceCageArgs() { IsAutoOpen = false, IsOpen = false , IsInit = true});
            }
        }
    }
}
