/*
 * Opens one history super-trade window for a security and trade date, reuses it on later calls,
 * and keeps its size, window state and auction flag in a per-account XML file. The constructor
 * creates the caption-bar controls and loads the saved state. ShowSuperTradeLastDay finds the
 * latest trade date and passes it to ShowSuperTradeWindow, which either points the existing widget
 * at the new security and date or builds the window the first time. On load, the amount/quantity
 * combo box and the auction check box are docked into the caption bar, and their events push
 * settings into the widget. Closing is cancelled so the window is only hidden, and State is
 * written to disk at that moment.
 */
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Globalization;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context;
using Weldalio.DataModel.Business;

using OS = Weldalio.Sdk.Misc.OS;

namespace Weldalio.Sdk
{
    public class SuperTradeManager: Singleton<SuperTradeManager>
    {
        public SuperTradeState State { get; private set; }
        /// <summary>
        /// Builds a path under the application base directory from "users", the current token's
        /// account and "SuperTrade", ending in SuperTradeConfig.xml. It creates the folder on every
        /// access, so both loading and saving can use the path directly.
        /// </summary>
        private static string LocalFilePath
        {
            get
            {
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "SuperTrade");
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return System.IO.Path.Combine(path, "SuperTradeConfig.xml");
            }
        }

        /// <summary>
        /// The caption controls are created here, not on load, so the handlers and
        /// UpdateBoardShowType can use them before the window exists. Each item's Tag (true for the
        /// amount item, false for the quantity item) is the value OnAmountQuantitySwitched stores.
        /// </summary>
        public SuperTradeManager()
        {
            this.AmountQuantityCombox = new WeldalioBorderComboBox
            {
                Focusable = false
            };
            this.BoardAmountItem = new ComboBoxItem()
            {
                Tag = true
            };
            this.BoardQuantityItem = new ComboBoxItem()
            {
                Tag = false
            };
            this.AuctionCheckbox = new CheckBox();
            if (System.IO.File.Exists(LocalFilePath))
            {
                State = Utility.DeserializeWithXML(typeof(SuperTradeState), LocalFilePath) as SuperTradeState;
            }
            // Defaults apply when no file exists or deserialization yields null: 1250 by 680,
            // normal window state, auction hidden.
            if (State == null)
            {
                State = new SuperTradeState();
                State.WindowSize = new Size(1250, 680);
                State.WindowState = WindowState.Normal;
                State.IsShowAution = false;
            }
        }

        private ModuleModel.Widget SuperTradeWidget { get; set; } = null;

        private WeldalioWindow SuperTradeWindow { get; set; } = null;


        /// <summary>
        /// Reads the cached trade date for the security. If none is cached, it requests today's
        /// time info, stores the reply in the same service and reads the date again. The date must
        /// parse as an eight-digit yyyyMMdd string; otherwise only an error is logged and no window
        /// opens.
        /// </summary>
        public async void ShowSuperTradeLastDay(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            var date = time_zone_market_info_service.instance.GetTradeDate(security);
            if (string.IsNullOrEmpty(date))
            {
                var ret = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                time_zone_market_info_service.instance.SaveData(security, ret.AsString());
                date = time_zone_market_info_service.instance.GetTradeDate(security);
            }
            DateTime trade_date;
            if (DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out trade_date))
            {
                ShowSuperTradeWindow(security, trade_date, true);
            }
            else
            {
                Logger.Error("ShowSuperTradeLastDay " + security + " Get trade date wrong");
            }
        }
        /// <summary>
        /// Securities that FutureHelper rejects are logged and ignored.
        /// </summary>
        public void ShowSuperTradeWindow(Security security, DateTime date, bool islastest)
        {
            if (!FutureHelper.IsSupportSuperTrade(security))
            {
                Logger.Error("ShowSuperTradeLastDay " + security + " 不支持该类型股票展示超级盘口");
                return;
            }
            // The window already exists, so the widget is pointed at the new security and date and
            // the title is rebuilt. A visible window is told to refresh its data directly, a
            // hidden one is shown again, and a minimized one is restored to normal.
            if (SuperTradeWindow != null && SuperTradeWidget != null)
            {
                UpdateBoardShowType(security);
                // The title joins the fixed text, the date as yyyy/MM/dd and the weekday name in
                // the current culture.
                SuperTradeWindow.SetTitleContent(Languages.GetCurrentLanguageText("超级盘口 " + date.ToString("yyyy/MM/dd") + " " + CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date.DayOfWeek)));
                (SuperTradeWidget as IHistorySuperTrader).ChangeSecurity(security);
                (SuperTradeWidget as IHistorySuperTrader).ChangeDate(date, islastest);
                if (SuperTradeWindow.IsVisible)
                {
                    (SuperTradeWidget as IHistorySuperTraderRefresh).StartRefreshData();
                }
                else
                {
                    SuperTradeWindow.Show();
                }
                if (SuperTradeWindow.WindowState == WindowState.Minimized)
                {
                    SuperTradeWindow.WindowState = WindowState.Normal;
                }
                return;
            }
            // First call: build the window. Owner, Width and Height must be assigned before
            // ResetWindowScreenToRightBottom, because it reads all three.
            SuperTradeWindow = new WeldalioWindow(false);
            SuperTradeWindow.SetTitleContent(Languages.GetCurrentLanguageText("超级盘口 " + date.ToString("yyyy/MM/dd") + " " + CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date.DayOfWeek)));
            SuperTradeWindow.Title = Languages.GetCurrentLanguageText("超级盘口");
            SuperTradeWindow.Owner = System.Windows.Application.Current.MainWindow;
            SuperTradeWindow.EnableEscapeQuit();
            SuperTradeWindow.EnableDragging(false);
            SuperTradeWindow.ShowInTaskbar = true;
            // Size comes from the saved state, so after a restart the window opens at its last
            // normal size.
            SuperTradeWindow.Width = State.WindowSize.Width;
            SuperTradeWindow.Height = State.WindowSize.Height;
            SuperTradeWindow.MinWidth = 600;
            SuperTradeWindow.MinHeight = 400;
            // Closing hides the window instead of closing it, Loaded docks the caption controls,
            // and SizeChanged records size and state.
            SuperTradeWindow.Closing += SuperTradeWindow_Closing;
            SuperTradeWindow.Loaded += SuperTradeWindow_Loaded;
            SuperTradeWindow.SizeChanged += SuperTradeWindow_SizeChanged;
            SuperTradeWidget = ModuleHost.CreateWidget(WidgetKeys.HistorySuperTrader);
            SuperTradeWindow.Content = SuperTradeWidget;
            ResetWindowScreenToRightBottom(SuperTradeWindow);
            (SuperTradeWidget as IHistorySuperTrader).ChangeSecurity(security);
            (SuperTradeWidget as IHistorySuperTrader).ChangeDate(date, islastest);
            // Sets the quantity item's label for this market before the window first appears.
            UpdateBoardShowType(security);
            SuperTradeWindow.Show();
        }

        /// <summary>
        /// Events before the window is loaded are ignored, so the initial sizing does not overwrite
        /// the saved values. Size is recorded only in the normal state, so maximizing or minimizing
        /// keeps the last restorable size, while the state itself is always tracked.
        /// </summary>
        private void SuperTradeWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var sd = sender as WeldalioWindow;
            if (!sd.IsLoaded)
            {
                return;
            }
            if (sd.WindowState == WindowState.Normal)
            {
                State.WindowSize = e.NewSize;
            }
            State.WindowState = sd.WindowState;
        }

        /// <summary>
        /// The handler unsubscribes itself, so the caption controls are docked only once. It
        /// restores the saved window state and auction flag, then selects the combo item from the
        /// stored SHOW_AMOUNT preference, which defaults to quantity. Setting IsChecked and
        /// SelectedItem here can raise the control handlers and so push these values into the
        /// widget.
        /// </summary>
        private void SuperTradeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SuperTradeWindow.Loaded -= SuperTradeWindow_Loaded;
            var title = MakeSuperTradeTitleBar();
            SuperTradeWindow.CaptionBar.dock_panel.AddChild(title, Dock.Right);
            WeldalioWindow.SetCanHitInTitle(title);
            SuperTradeWindow.WindowState = State.WindowState;
            AuctionCheckbox.IsChecked = State.IsShowAution;
            var isShowAmount = personal_center.instance.GetBoolValue("SUPER_TRADE/SHOW_AMOUNT", false);
            AmountQuantityCombox.SelectedItem = isShowAmount ? BoardAmountItem : BoardQuantityItem;
        }

        WeldalioBorderComboBox AmountQuantityCombox { get; }
        ComboBoxItem BoardAmountItem { get; }
        ComboBoxItem BoardQuantityItem { get; }
        CheckBox AuctionCheckbox { get; }

        /// <summary>
        /// Builds a caption panel with the amount/quantity combo box and the auction check box.
        /// Each control is wrapped in a label with an 8-unit right margin, and their change
        /// handlers are subscribed here.
        /// </summary>
        System.Windows.UIElement MakeSuperTradeTitleBar()
        {
            var panel = new DockPanel()
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center,
            };
            var generalShow = new Label
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0),
            };
            BoardAmountItem.SetContentKey("HistoryTrend.BoardShowAmount");
            generalShow.Content = AmountQuantityCombox;
            BoardAmountItem.SetContentKey("HistoryTrend.BoardShowAmount");

            AmountQuantityCombox.Items.Add(BoardAmountItem);
            AmountQuantityCombox.Items.Add(BoardQuantityItem);
            AmountQuantityCombox.SelectionChanged += OnAmountQuantitySwitched;

            var auct = new Label
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0),
            };
            AuctionCheckbox.set_ui_text("TrendPlayBack.CallAuction");
            AuctionCheckbox.VerticalAlignment = VerticalAlignment.Center;
            AuctionCheckbox.VerticalContentAlignment = VerticalAlignment.Center;
            AuctionCheckbox.Checked += AuctionCheckbox_Checked;
            // Checked and Unchecked share one handler, which reads IsChecked to cover both
            // directions.
            AuctionCheckbox.Unchecked += AuctionCheckbox_Checked;
            auct.Content = AuctionCheckbox;

            // LastChildFill is off and both labels dock right, so the combo box sits at the far
            // right and the auction box sits to its left.
            panel.AddChild(generalShow, Dock.Right);
            panel.AddChild(auct, Dock.Right);
            return panel;
        }

        /// <summary>
        /// Saves the selected item's Tag as text ("True" or "False"), reads the preference back as
        /// a bool and maps it to the widget's fixed show type. Picking the amount item stores True,
        /// giving type 1; picking the quantity item gives type 0.
        /// </summary>
        private void OnAmountQuantitySwitched(object sender, SelectionChangedEventArgs e)
        {
            var checkbox = sender as WeldalioBorderComboBox;
            var item = checkbox.SelectedItem as ComboBoxItem;
            personal_center.instance.SetValue("SUPER_TRADE/SHOW_AMOUNT", item.Tag.ToString());
            (SuperTradeWidget as IBidCountShowTypeSettable).FixedShowType = (bid_count_show_type)(personal_center.instance.GetBoolValue("SUPER_TRADE/SHOW_AMOUNT", false) ? 1 : 0);
        }

        /// <summary>
        /// Passes the nullable IsChecked value unchanged to the widget's auction setting.
        /// </summary>
        private void AuctionCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            var check = sender as CheckBox;
            var ischecked = check.IsChecked;
            (SuperTradeWidget as IAuctionTypeSettable).IsShowAution = ischecked;
        }

        /// <summary>
        /// Shanghai bond, Shenzhen bond and USTD markets label the second option as denomination;
        /// every other market labels it as quantity.
        /// </summary>
        private void UpdateBoardShowType(Security Security)
        {
            if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                BoardQuantityItem.SetContentKey("HistoryTrend.BoardShowDenomination");
            }
            else
            {
                BoardQuantityItem.SetContentKey("HistoryTrend.BoardShowQuantity");
            }
        }

        /// <summary>
        /// Cancelling the close keeps the window and widget alive, so the next ShowSuperTradeWindow
        /// call reuses them. Because the window never truly closes, State is saved here.
        /// </summary>
        private void SuperTradeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.HideSuperTradeWindow();
            e.Cancel = true;
            Utility.SerializeWithXML(typeof(SuperTradeState), this.State, LocalFilePath);
        }

        /// <summary>
        /// Does nothing if the window was never created or is already hidden.
        /// </summary>
        public void HideSuperTradeWindow()
        {
            if (SuperTradeWindow != null && SuperTradeWindow.IsVisible)
            {
                SuperTradeWindow.Hide();
            }
        }
        /// <summary>
        /// Lines up the window's bottom edge with the owner's bottom edge and puts its right edge
        /// 10 units inside the owner's right edge. A maximized window's Top and Left do not give
        /// its on-screen position. So the main window's client origin is taken in screen pixels,
        /// divided by the DPI scale and shifted by 8. For example, at scale 1.5 a point (1920, 0)
        /// becomes (1280, 0), giving top -8 and left 1288.
        /// </summary>
        private static void ResetWindowScreenToRightBottom(WeldalioWindow window)
        {
            var top = window.Owner.Top;
            var left = window.Owner.Left;
            if (window.Owner.WindowState == WindowState.Maximized)
            {
                var point = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                var scale = OS.dpi_scale;
                var newpoint = new Point(point.X / scale, point.Y / scale);
                top = newpoint.Y - 8;
                left = newpoint.X + 8;
            }
            // Example: an owner with left 100 and ActualWidth 1600 and a window 1250 wide gives
            // Left = 100 + 1600 - 1250 - 10 = 440.
            window.Top = top + (window.Owner.ActualHeight - window.Height);
            window.Left = left + window.Owner.ActualWidth - window.Width - 10;
        }
    }
}
