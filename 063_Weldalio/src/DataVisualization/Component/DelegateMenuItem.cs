/*
 * Builds the chart context-menu entry for order-distribution display: a radio-style submenu for
 * the hidden, standard and full modes, plus a modal dialog for big-order highlight settings. When
 * the host raises ContextMenuOpening, the stored DelegateType from ChartConfig decides which mode
 * item is checked. A mode click checks that item, publishes a DelegateReplotEvent with the chosen
 * mode and reports the click to WeldalioBratenor. Full mode is gated on a Level-2 passport;
 * without one, a guest message box or a Level-2 service window is shown instead. The settings
 * dialog keeps its two SettingForm tabs in a shared list from opening until the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Managers;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.CompositeControl;
using Weldalio.Context.Misc;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Menu item that also serves as a chart function: the host feeds it context-menu events and
    /// receives limit-up/down requests through NotifyHostEvent.
    /// </summary>
    public class DelegateMenuItem : TradeLineItem, IChartFunction
    {
        MenuItem delegateHidden = new MenuItem();  //委托隐藏MenuItem
        MenuItem standardMode = new MenuItem();    //标准模式MenuItem
        MenuItem tenMode = new MenuItem();         //10档模式MenuItem
        MenuItem fullMode = new MenuItem();        //20档模式MenuItem
        MenuItem bigOrderHighlight = new MenuItem(); //大单高亮设置

        /// <summary>
        /// Stays BadSecurity until the first context-menu opening stores the real security, so
        /// SetLimitUpCoordinate called before that tests the market of BadSecurity.
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// The only event this component asks the host for, which is what drives
        /// OnNotifyContextMenuOpening.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.ContextMenuOpening,
        };

        public ComponentType componentType => ComponentType.PriceAndVolume;

        public IOuterDataProvider DataProvider { get; set; }
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// Shared left and right inset for both SettingForm instances and the dialog's button row,
        /// so their edges line up.
        /// </summary>
        private const int leftMargin = 15;

        public event ChartNotifyHostEventHandler NotifyHostEvent;
        /// <summary>
        /// Radio group for HandleMenuItemChecked: only items in this list are checked or unchecked
        /// together.
        /// </summary>
        private List<MenuItem> menuGroup = new List<MenuItem>(); //委托显示菜单
        /// <summary>
        /// Holds the forms of the settings dialog that is currently open; filled when it opens and
        /// cleared when it closes.
        /// </summary>
        private List<SettingForm> forms = new List<SettingForm>();

        public DelegateMenuItem()
        {
            this.set_header_text("Charting.Delegate");
            this.SetResourceReference(MenuItem.StyleProperty, typeof(MenuItem));

            delegateHidden.set_header_text("Charting.Delegate.Hidden");
            standardMode.set_header_text("Charting.Delegate.StandardMode");
            tenMode.set_header_text("Charting.Delegate.TenMode");
            bigOrderHighlight.set_header_text("Charting.Delegate.BigOrderHighlightSetting");
            // The full-mode header is a fixed 80-wide panel so the text sits on the left and the
            // Level-2 badge docks to the right edge.
            DockPanel dp = new DockPanel { Width = 80, LastChildFill = false };
            fullMode.Header = dp;
            TextBlock tb = new TextBlock();
            tb.SetTextKey("Charting.Delegate.FullMode");
            // The badge colour is chosen once, from the passport held at construction, so a later
            // change of token does not recolour it.
            var brushKey = AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport) ? BrushKeys.DataRise : BrushKeys.C2;
            var img = CreateLevel2Image("DrawingGroup.TitleL2Icon", brushKey);
            dp.Children.Add(tb);
            dp.Children.Add(img);
            DockPanel.SetDock(img, Dock.Right);

            

            // The order of these Add calls is the order the modes appear in the submenu.
            Items.Add(delegateHidden);
            Items.Add(standardMode);
            Items.Add(fullMode);

            menuGroup.Add(delegateHidden);
            menuGroup.Add(standardMode);
            menuGroup.Add(fullMode);

            delegateHidden.PreviewMouseDown += new MouseButtonEventHandler(DelegateHidden_PreviewMouseDown);
            standardMode.PreviewMouseDown += new MouseButtonEventHandler(StandardMode_PreviewMouseDown);
            fullMode.PreviewMouseDown += new MouseButtonEventHandler(FullMode_PreviewMouseDown);
            bigOrderHighlight.PreviewMouseDown += new MouseButtonEventHandler(BigOrderHighlight_PreviewMouseDown);            
        }

        /// <summary>
        /// Runs each time the menu opens, so the check marks follow the saved DelegateType even if
        /// it was changed elsewhere; a value other than the three handled cases leaves the previous
        /// marks as they are.
        /// </summary>
        public override void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this.period = period;
            switch (ChartConfig.Instance.ChartOperation.DelegateType)
            {
                case DelegateType.DelegateHidden:
                    HandleMenuItemChecked(delegateHidden);
                    break;
                case DelegateType.StandardMode:
                    HandleMenuItemChecked(standardMode);
                    break;
                case DelegateType.FullMode:
                    HandleMenuItemChecked(fullMode);
                    break;
            }
        }

        /// <summary>
        /// Builds the Level-2 badge: a 12x10 white label centred in a 16x16 grid, with the icon
        /// drawn on top because it is added after the label.
        /// </summary>
        private static Grid CreateLevel2Image(string Key, string BrushKey)
        {
            var label = new Label
                {
                    Height = 10,
                    Width = 12,
                    Background = System.Windows.Media.Brushes.White,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };

            var grid = new Grid
            {
                Height = 16,
                Width = 16
            };
            grid.Children.Add(label);

            var image = new WeldalioIcon((Key), BrushKey, BrushKey)
            {
                Margin = new Thickness(0, 1, 0, 1)
            };
            grid.Children.Add(image);

            return grid;
        }

        /// <summary>
        /// Checks only the clicked item and unchecks the rest of menuGroup; a sender that is not a
        /// MenuItem changes nothing, and an item outside the group leaves every group item
        /// unchecked.
        /// </summary>
        private void HandleMenuItemChecked(object sender)
        {
            if (sender is MenuItem curItem)
            {
                foreach (MenuItem mi in menuGroup)
                {
                    mi.IsChecked = mi == curItem;
                }
            }
        }

        /// <summary>
        /// 弹出大单判定弹出
        /// </summary>
        private void BigOrderHighlight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A fresh dialog is built on every click; nothing from a previous opening is reused
            // except the forms list, which Closed has emptied.
            var settingWindow = new WeldalioWindow(false, false);
            settingWindow.EnableEscapeQuit();
            DockPanel dockPanel = new DockPanel();
            settingWindow.Width = 380;
            settingWindow.Height = 250;
            settingWindow.Content = dockPanel;
            settingWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Assumes the menu sits in a WeldalioWindow; any other host window makes p null here.
            // The dialog is owned by the top-level owner when there is one, so it stays above the
            // main window and not just the chart's window.
            var p = (Window.GetWindow(this) as WeldalioWindow);
            settingWindow.Owner = p.Owner == null? p: p.Owner;
            settingWindow.ShowInTaskbar = false;
            settingWindow.Loaded += (sender2, e2) =>
            {
                // Title text and hidden caption buttons are applied in Loaded, after the window's
                // caption parts exist.
                settingWindow.SetTitleContent(Languages.GetCurrentLanguageText("委托大单高亮设置", false, false));
                settingWindow.MinimizeButton.Visibility = Visibility.Collapsed;
                settingWindow.MaximizeButton.Visibility = Visibility.Collapsed;
            };
            WeldalioPrimaryButton btn_ok = new WeldalioPrimaryButton { ContentKey = "Common.DialogOK" };

            var tabControl = new WeldalioTabControl()
            { WeldalioTabItemStyle = WeldalioTabItemStyles.Line };

            // The template has been applied by Loaded, so FindName can reach the header panel; a
            // template without that named panel is simply left with its default background.
            tabControl.Loaded += (c, args) =>
            {
                WeldalioTabControl tb = c as WeldalioTabControl;
                if (tb != null)
                {
                    DockPanel dockPanelHeader =
                        tb.Template.FindName("BattleHeaderPanel", tb) as DockPanel;
                    if (dockPanelHeader != null)
                    {
                        DockPanelExtension.SetBackgroundKey(dockPanelHeader, BrushKeys.F2);
                    }
                }


            };
            
            // One form per tab: the first counts big orders by money and the second by lot.
            SettingForm form = new SettingForm(OrderDisplayType.Money, leftMargin) ;
            SettingForm form2 = new SettingForm(OrderDisplayType.Lot, leftMargin);


            var tempForm = new LineTopTabItem()
            { Content = form };
            tempForm.set_header_text("Delegate.CountByMoney");
            var tempForm2 = new LineTopTabItem()
            { Content = form2 };
            tempForm2.set_header_text("Delegate.CountByVolume");

            tabControl.Items.Add(tempForm);
            tabControl.Items.Add(tempForm2);

            // Registered so the reset button can restore both forms while the dialog is open.
            forms.Add(form);
            forms.Add(form2);

            DockPanel bottomPanel = new DockPanel { LastChildFill = false, Margin = new Thickness(leftMargin, 16, leftMargin, (12)) };

            DockPanelExtension.AddChild(dockPanel, bottomPanel, Dock.Bottom);
            dockPanel.Children.Add(tabControl);

            WeldalioSecondaryButton cancelBut = new WeldalioSecondaryButton { ContentKey = "Common.DialogCancel", Margin = new Thickness(5, 0, 0, 0) };

            WeldalioSecondaryButton btn_set_default = new WeldalioSecondaryButton { ContentKey = "Common.ResetDefault" };
            btn_set_default.Click += new RoutedEventHandler(Btn_set_default_Click);

            btn_ok.ContentKey = "Common.DialogOK";
            // Only the form on the selected tab is saved, so edits made on the other tab are
            // discarded on OK.
            btn_ok.Click += (br, by) =>
            {

                (tabControl?.SelectedContent as SettingForm)?.Save();
                // Setting DialogResult closes the window and returns from ShowDialog below.
                settingWindow.DialogResult = true;
            };
            DockPanelExtension.AddChild(bottomPanel, btn_set_default, Dock.Left);
            DockPanelExtension.AddChild(bottomPanel, cancelBut, Dock.Right);
            DockPanelExtension.AddChild(bottomPanel, btn_ok, Dock.Right);

            // Cancel saves nothing; it only closes the dialog.
            cancelBut.Click += (cb, dg) => { settingWindow.DialogResult = false; };
            settingWindow.Closed += SettingWindow_Closed;
            // A second Loaded handler, which opens the tab that matches the stored scheme: scheme
            // 1 gives index 0 (money) and scheme 2 gives index 1 (lot). If the lookup fails, the
            // default tab stays selected.
            tabControl.Loaded += (@in, @is) =>
            {
                //获取大单判定参数
                var indicatorParamterManager = IndicatorParamterManager.GetInstance();
                if (@in is TabControl t &&
                    indicatorParamterManager.GetIndicatorConfigParamtersByKey(
                        IndicatorKeys.TrendDelegatePack,
                        Periods.trend,
                        out IndicatorConfigParamters configs, false))
                {
                    IndicatorConfigParamter curScheme = configs.GetIndicatorConfigParamter(Periods.trend);
                    t.SelectedIndex = curScheme.SelectedSchemeID - 1;
                }
            };
            // Blocks until the dialog closes; SettingWindow_Closed has then cleared forms.
            settingWindow.ShowDialog();

            
        }

        /// <summary>
        /// Resets both stored schemes to their defaults, makes scheme 1 (money) the selected one,
        /// reloads both open forms and marks the configuration changed. It neither closes the
        /// dialog nor switches the visible tab, and it does nothing when the configuration cannot
        /// be found.
        /// </summary>
        private void Btn_set_default_Click(object sender, RoutedEventArgs e)
        {
            var indicatorParamterManager = IndicatorParamterManager.GetInstance();
            if (indicatorParamterManager.GetIndicatorConfigParamtersByKey(
                        IndicatorKeys.TrendDelegatePack,
                        Periods.trend,
                        out IndicatorConfigParamters config, false))
            {
                indicatorParamterManager.RestorSchemeToDefault(IndicatorKeys.TrendDelegatePack, Periods.trend, 1);
                indicatorParamterManager.RestorSchemeToDefault(IndicatorKeys.TrendDelegatePack, Periods.trend, 2);
                // Only the first config collection gets its selected scheme reset; an empty
                // collection skips this step while the restores above still apply.
                var cfg = config.IndicatorConfigCollections.FirstOrDefault();
                if (cfg!=null)
                {
                    cfg.SelectedSchemeID = 1;
                }
                foreach (var cur_form in forms)
                {
                    cur_form.Restore();
                }

                config.IsChanged = true;
            }
        }


        /// <summary>
        /// Emptying the list stops forms from piling up across openings and keeps a reset from
        /// touching forms of a dialog that is already closed.
        /// </summary>
        private void SettingWindow_Closed(object sender, EventArgs e)
        {
            forms.Clear();
        }

        /// <summary>
        /// Full mode needs a Level-2 passport; without one, the check mark, the replot event and
        /// the click report are all skipped.
        /// </summary>
        private void FullMode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!NewProtocol.CurrentToken.AuthPassport.IsLevel2())
            {
                ShowLevel2ServieceDialog();
                return;
            }

            HandleMenuItemChecked(sender);
            AggregatorInstance.EventAggregator.Publisher(new DelegateReplotEvent(DelegateType.FullMode));
            WeldalioBratenor.Current.SendActionNew(29909, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "委托分布", "全档模式" });
        }

        /// <summary>
        /// Guests get the generic guest message box; signed-in users without Level-2 get a
        /// fixed-size modal service window centred on the application's main window.
        /// </summary>
        public static void ShowLevel2ServieceDialog()
        {
            if (NewProtocol.CurrentToken.IsGuest)
            {
                Helpers.ShowGuestUserMessageBox(518, 516, null);
            }
            else
            {
                Level2SettingBox level2SettingsBox = new Level2SettingBox();
                var level2SettingsWindow = new WeldalioWindow(false,false);

                level2SettingsWindow.Content = level2SettingsBox;
                level2SettingsWindow.Owner = Application.Current.MainWindow;
                level2SettingsWindow.Width = 485;
                level2SettingsWindow.Height = 398;
                level2SettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                level2SettingsWindow.ResizeMode = ResizeMode.NoResize;
                level2SettingsWindow.ShowInTaskbar = false;
                

                level2SettingsWindow.HideMaxAndMinBtn();

                // This handler only reports the buy click; it does not close the window.
                level2SettingsBox.BuyL2Button.Click += (sender, e) =>
                {
                    WeldalioBratenor.Current.SendActionAnywhere(29905, PageNames.QuotationPage, BratenorInputDevice.Saccharine, BratenorUserInput.Click, BratenorBurying.None, new string[2] { "委托分布", "L2购买" });
                };
                level2SettingsWindow.Focus();

                level2SettingsWindow.Loaded += (sender, e) =>
                {
                    level2SettingsWindow.SetTitleContent("level-2服务");
                    level2SettingsWindow.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                };

                // The pop-up itself is reported before ShowDialog blocks.
                WeldalioBratenor.Current.SendActionAnywhere(29906, PageNames.QuotationPage, BratenorInputDevice.Saccharine, BratenorUserInput.Click, BratenorBurying.None, new string[2] { "委托分布", "L2弹窗" });
                level2SettingsWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Forwards the caller's flags only for supported markets; any other market always asks the
        /// host to clear and replot. For example, SetLimitUpCoordinate(true, false) on a market
        /// outside the list still sends IsSet false and IsReplot true.
        /// </summary>
        public void SetLimitUpCoordinate(bool isSet, bool isReplot)
        {
            if (IsSupport(this.security))
            {
                NotifyHostEvent?.Invoke(EventType.LimitUpDown, null, new LimitUpDownArgs { IsSet = isSet, IsReplot = isReplot });
            }
            else
            {
                NotifyHostEvent?.Invoke(EventType.LimitUpDown, null, new LimitUpDownArgs { IsSet = false, IsReplot = true });
            }
        }

        /// <summary>
        /// True only for the nine markets listed; every other market, including that of
        /// BadSecurity, is unsupported.
        /// </summary>
        private static bool IsSupport(Security sec)
        {
            return sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiRisk,
                Markets.QuitArrange, Markets.ShanghaiCDR, Markets.ShanghaiFund,
                Markets.ShenzhenFund);
        }
        /// <summary>
        /// Standard mode needs no permission check, unlike full mode.
        /// </summary>
        private void StandardMode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleMenuItemChecked(sender);
            AggregatorInstance.EventAggregator.Publisher(new DelegateReplotEvent(DelegateType.StandardMode));
            WeldalioBratenor.Current.SendActionNew(29907, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "委托分布", "标准模式" });
        }

        private void DelegateHidden_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HandleMenuItemChecked(sender);
            AggregatorInstance.EventAggregator.Publisher(new DelegateReplotEvent(DelegateType.DelegateHidden));
            WeldalioBratenor.Current.SendActionNew(29908, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "委托分布", "隐藏"});
        }

        /// <summary>
        /// Custom events are ignored; NeededEvents requests only ContextMenuOpening.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            
        }

        /// <summary>
        /// Logs at error level and returns an empty list whatever isOnlySubQuotes is, so this
        /// component never subscribes to quotes.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            Logger.Error($"DelegateMenuItem GetQuotes",true);
            return new List<QuoteField>();
        }

        /// <summary>
        /// Registration and removal only log; nothing is attached or released.
        /// </summary>
        public void RegistComponent()
        {
            Logger.Error($"DelegateMenuItem RegistComponent",true);
        }

        public void RemoveComponent()
        {
            Logger.Error($"DelegateMenuItem RemoveComponent",true);
        }
    }

    /// <summary>
    /// Pairs a big-order threshold with the unit it is measured in, money or lot.
    /// </summary>
    internal class SettingFormModel
    {
        public int BigOrder { get; set; }

        public OrderDisplayType BigOrderType { get; set; }
    }
}
