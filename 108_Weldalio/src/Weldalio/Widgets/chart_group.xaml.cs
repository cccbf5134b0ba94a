/*
 * Builds the right-click context menu of a chart group widget. The items offered depend on
 * `family` (K chart, trend or category), `chart_style_type`, `is_quotation_chart_group`, the
 * security's market and the product type. Item order in the menu follows the order of the `Add`
 * calls. Many click handlers report the action through `WeldalioBratenor.Current` and then either
 * read or flip a `personal_center` setting, toggle one of the `menu_is_show_*` flags, or open a
 * window. Several items are kept in fields (favourite items, `StockBlockMenu`, `item_position`,
 * `SuperTrade`), so other handlers of this class can reach them later. For example, the
 * menu-opening handler for the multi-stock layout switches the favourite items' visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using ZLParams;
using ZLParams.Datas.ArgsData;
using System.IO.Compression;
using Weldalio.Sdk.Controls;
using System.Windows.Controls.Primitives;
using ZLParams.Entity;
using static Weldalio.Sdk.NewProtocol;
using System.Net.Http;
using Microsoft.Win32;
using Weldalio.UI.Controls;
namespace Weldalio.Widgets
{
    /// <summary>
    /// Interaction logic for chart_group.xaml
    /// </summary>
    public partial class chart_group_Widget : Widget, IChartGroup
    {
        #region 菜单
        /// <summary>
        /// Fills `this.ContextMenu`, which must already exist because many items are added to it
        /// directly. The method can run more than once. It rebuilds the items in a fixed order, and
        /// a rerun handles handler cleanup for the block menu and for the moving-average items.
        /// </summary>
        void SupplyChartGroupContextMenu()
        {
            #region 自选股
            AddToFavoriteMenu = new WeldalioMenuItem();
            AddMenuItemToContextMenu(AddToFavoriteMenu, true, true);

            // The header is a dynamic resource reference, so it follows the resource dictionary if
            // it is swapped, instead of being a fixed string.
            AddToFavoriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToFavourite");
            AddToFavoriteMenu.Click += (sender, e) =>
            {
                var type = this.family;
                // In the multi-stock-per-column layout the action is reported within the current
                // page. Otherwise it is reported against the quotation page with the right-click
                // source.
                if (chart_style_type == ChartGroupType.more_staock_per_one)
                    WeldalioBratenor.Current.SendActionInPage(24979, BratenorInputDevice.Mouse, 0, 0, "加自选", "多股同列");
                else
                    WeldalioBratenor.Current.SendActionExactPage(24966, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "添加自选股", "右键");
                // The click is reported before this check, so it is logged even when the security
                // is bad and nothing is added.
                if (security.IsBad) return;
                // Only the exact string "true" selects the `true` argument to `SelfStock.Add`. A
                // missing value or any other value passes `false`.
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                    SelfStock.Add(security, true);
                else
                    SelfStock.Add(security, false);
            };
            RemoveFromFavouriteMenu = new WeldalioMenuItem();
            AddMenuItemToContextMenu(RemoveFromFavouriteMenu, true, true);
            RemoveFromFavouriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.RemoveFromFavourite");
            RemoveFromFavouriteMenu.Click += (sender, e) => {
                var type = this.family;
                if (chart_style_type == ChartGroupType.more_staock_per_one)
                    WeldalioBratenor.Current.SendActionInPage(25025, BratenorInputDevice.Mouse, 0, 0, "删自选", "多股同列");
                else
                    WeldalioBratenor.Current.SendActionExactPage(24879, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "删除自选股", "右键");
                // As with adding, the report is sent first and a bad security stops the removal.
                if (security.IsBad) return;
                SelfStock.Remove(security);
            };

            // The separator after the favourite items appears only for single-stock K charts.
            if (chart_style_type != ChartGroupType.more_staock_per_one && family == chart_family.kChart)
                this.ContextMenu.Items.Add(new Separator());
            #endregion

            #region 所属板块
            // On a repeated call, the previous block menu's items are cleared and its handler is
            // detached before the replacement is built. This keeps the discarded item from holding
            // `ResetStockBlockItems`.
            if (StockBlockMenu != null)
            {
                StockBlockMenu.Items.Clear();
                StockBlockMenu.SubmenuOpened -= ResetStockBlockItems;
            }
            StockBlockMenu = new WeldalioMenuItem();
            AddMenuItemToContextMenu(StockBlockMenu, true, true);
            StockBlockMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToBlock");

            // The items are filled once now, and then refreshed each time the submenu opens.
            InitSockBlockItems();
            StockBlockMenu.SubmenuOpened += ResetStockBlockItems;
            #endregion

            #region 均线
            if (family == chart_family.kChart)
            {
                // averige_item and hide_averige_item are fields, not new instances, so each call
                // removes the Click handler before adding it again to keep exactly one.
                AddMenuItemToContextMenu(averige_item, false, false);
                averige_item.Click -= OnAverigeItemClick;
                averige_item.Click += OnAverigeItemClick;
                AddMenuItemToContextMenu(hide_averige_item, false, false);
                hide_averige_item.Click -= OnHideAverigeItemClick;
                hide_averige_item.Click += OnHideAverigeItemClick;
            }
            // `item_average_setting` is always created, so the field is never left null. It is
            // added to the menu only for K charts in a quotation chart group.
            item_average_setting = new WeldalioMenuItem();
            item_average_setting.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MaLineSettings");
            if (family == chart_family.kChart && is_quotation_chart_group)
            {
                this.ContextMenu.Items.Add(item_average_setting);
                item_average_setting.Click += (sender, e) =>
                {
                    // Every child of `chart_grid` is cast to `ChartWidget`, so a child of any
                    // other type throws here.
                    foreach (ChartWidget item in chart_grid.Children)
                    {
                        // The first chart whose candle pack is currently showing an MA pack gets
                        // the settings dialog, and the loop stops. If no chart matches, nothing is
                        // reported and no dialog opens.
                        if (item.series_pack is CandlePack && (item.series_pack as CandlePack).cur_show_pack is CandleMaPack)
                        {
                            WeldalioBratenor.Current.SendActionExactPage(24910, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "均线设置", "右键");
                            item.series_pack.show_setting_dialog();
                            return;
                        }
                    }
                };
            }
            #endregion

            // `item_position` is always created, but it is added only for markets that are neither
            // futures/spot nor index futures.
            item_position = new WeldalioMenuItem();
            if (!_security.Market.IsFutureOrSpot && !_security.Market.IsIndexFuture)
            {
                item_position.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.PositionLineNotLogined");
                AddMenuItemToContextMenu(item_position, true, true);
                item_position.Click += (sender, e) =>
                {
                    // `only_link` becomes true only when the click switches the line on, and it is
                    // passed on to `OnPositionLineClick`.
                    bool only_link = false;
                    WeldalioBratenor.Current.SendActionExactPage(24893, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "持仓成本线", "右键");
                    if (family == chart_family.kChart)
                    {
                        // Each family has its own toggle key. For example, with the candle key at
                        // "true" the click writes "false" and `only_link` stays false. Any other
                        // value, including none, writes "true" and sets `only_link`.
                        if (personal_center.instance.GetValue("function_set/information/show_position_line_candle") == "true")
                        {
                            personal_center.instance.SetValue("function_set/information/show_position_line_candle", "false", true);
                        }
                        else
                        {
                            personal_center.instance.SetValue("function_set/information/show_position_line_candle", "true", true);
                            only_link = true;
                        }
                    }
                    else
                    {
                        if (personal_center.instance.GetValue("function_set/information/show_position_line_trend") == "true")
                        {
                            personal_center.instance.SetValue("function_set/information/show_position_line_trend", "false", true);
                        }
                        else
                        {
                            personal_center.instance.SetValue("function_set/information/show_position_line_trend", "true", true);
                            only_link = true;
                        }
                    }
                    OnPositionLineClick(only_link);
                };
            }

            #region K线异动
            // Like `item_position`, this item is always created but is added only for K charts in
            // a quotation chart group.
            item_kxyd = new WeldalioMenuItem();
            item_kxyd.SetResourceReference(System.Windows.Controls.HeaderedItemsControl.HeaderProperty, "Charting.KLineAbnormalFluctuation");
            if (family == chart_family.kChart && is_quotation_chart_group)
            {
                this.ContextMenu.Items.Add(item_kxyd);
                item_kxyd.Click += (sender, e) =>
                {
                    // The flag is flipped first, and its new value decides whether the open or the
                    // close action is reported.
                    menu_is_show_kxyd = !menu_is_show_kxyd;
                    if (menu_is_show_kxyd)
                        WeldalioBratenor.Current.SendActionAnywhere(24987, PageNames.GlobalPage, BratenorInputDevice.Mouse, 0, 0, "k线异动.open", "K线图");
                    else
                        WeldalioBratenor.Current.SendActionAnywhere(24988, PageNames.GlobalPage, BratenorInputDevice.Mouse, 0, 0, "k线异动.close", "K线图");
                };
            }
            #endregion
            // Category charts get no separator here.
            if (!(family == chart_family.category))
            {
                Separator item_attached_seperator = new Separator() { Background = QuickBrushes.ModuleBorder, Margin = new Thickness(2) };
                AddMenuItemToContextMenu(item_attached_seperator, false, false);
            }

            #region 系统-缩放
            // Axis-scaling items exist only for K charts.
            if (family == chart_family.kChart)
            {
                AddChangeAxisToMenu();
            }
            #endregion

            #region 系统-指标参数设置
            // The limit-up axis item is created only for single-stock trend charts, so
            // `limit_up_item` keeps its previous value otherwise.
            if (chart_style_type != ChartGroupType.more_staock_per_one && family == chart_family.trend)
            {
                limit_up_item = new WeldalioMenuItem();
                limit_up_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.LimitUpAxis");
                this.ContextMenu.Items.Add(limit_up_item);
                limit_up_item.Click += (sender, e) =>
                {
                    // After the axis type changes, the reload-drawline console command is executed
                    // with the main window as its target.
                    ChangeLimitUpAxisType();
                    ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                };
            }
            #endregion

            #region 系统-集合竞价
            // `acution_item` is always created, but the auction submenu is built only for trend
            // charts in a quotation chart group.
            acution_item = new WeldalioMenuItem();
            if (is_quotation_chart_group)
            {
                if (this.family == chart_family.trend)
                {
                    this.ContextMenu.Items.Add(acution_item);
                    acution_item.Header = "集合竞价";
                    MenuItem acution_auto_hide = new WeldalioMenuItem() { Header = "开盘前显示，开盘后隐藏" };
                    MenuItem acution_show = new WeldalioMenuItem() { Header = "始终显示" };
                    MenuItem acution_hide = new WeldalioMenuItem() { Header = "始终隐藏" };
                    acution_item.set_header_text("Charting.Acution");
                    acution_auto_hide.set_header_text("Charting.AcutionAutoHide");
                    acution_show.set_header_text("Charting.AcutionShow");
                    acution_hide.set_header_text("Charting.AcutionHide");
                    acution_item.Items.Add(acution_auto_hide);
                    acution_item.Items.Add(acution_show);
                    acution_item.Items.Add(acution_hide);
                    // The fixed show and hide choices stop the shared auction timer and set
                    // `menu_is_show_jihe` directly. They store "true" or "false".
                    acution_show.Click += (sender, e) =>
                    {
                        DrawLineTools_instance.instance.acution_timer.Stop();
                        menu_is_show_jihe = true;
                        personal_center.instance.SetValue("function_set/information/show_action", "true", true);
                    };
                    acution_hide.Click += (sender, e) =>
                    {
                        DrawLineTools_instance.instance.acution_timer.Stop();
                        menu_is_show_jihe = false;
                        personal_center.instance.SetValue("function_set/information/show_action", "false", true);
                    };
                    // The automatic mode stops the timer, then applies the state with
                    // `update_acution_state(false)`, and restarts the timer. It stores "auto".
                    acution_auto_hide.Click += (sender, e) =>
                    {
                        DrawLineTools_instance.instance.acution_timer.Stop();
                        update_acution_state(false);
                        DrawLineTools_instance.instance.acution_timer.Start();
                        personal_center.instance.SetValue("function_set/information/show_action", "auto", true);
                    };
                    // The check marks are not bound. Each item recomputes its own mark from the
                    // stored setting whenever its visibility changes, such as when the submenu
                    // opens.
                    acution_show.IsVisibleChanged += (sender, e) =>
                    {
                        if (personal_center.instance.GetValue("function_set/information/show_action") == "true")
                            acution_show.IsChecked = true;
                        else
                            acution_show.IsChecked = false;
                    };
                    acution_hide.IsVisibleChanged += (sender, e) =>
                    {
                        string value = personal_center.instance.GetValue("function_set/information/show_action");
                        // "Always hide" is checked for every value except "true" and "auto". For
                        // example, a missing setting or "false" both check it.
                        if (value != "true" && value != "auto")
                            acution_hide.IsChecked = true;
                        else
                            acution_hide.IsChecked = false;
                    };
                    acution_auto_hide.IsVisibleChanged += (sender, e) =>
                    {
                        if (personal_center.instance.GetValue("function_set/information/show_action") == "auto")
                            acution_auto_hide.IsChecked = true;
                        else
                            acution_auto_hide.IsChecked = false;
                    };
                }

                #region  叠加品种
                // The overlay item is added for every family of a quotation chart group, not only
                // for trend charts.
                item_overlap = new WeldalioMenuItem();
                this.ContextMenu.Items.Add(item_overlap);
                item_overlap.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.OverlaySecurity");
                item_overlap.Click += (sender, e) =>
                {
                    // A previous overlay window is hidden and its content is replaced with a
                    // `Label`. This detaches the shared `m_overlap_control`, which can have only
                    // one logical parent, before it becomes the content of the new window.
                    if (DrawLineTools_instance.instance.m_overlap_window != null && DrawLineTools_instance.instance.m_overlap_window.IsVisible)
                        DrawLineTools_instance.instance.m_overlap_window.Hide();
                    if (DrawLineTools_instance.instance.m_overlap_window != null)
                        DrawLineTools_instance.instance.m_overlap_window.Content = new Label();
                    DrawLineTools_instance.instance.m_overlap_window = new WeldalioWindow();
                    WeldalioWindow over_lap_window = DrawLineTools_instance.instance.m_overlap_window;
                    over_lap_window.SetResourceReference(WeldalioWindow.TitleProperty, "Charting.OverlaySecurity");
                    over_lap_window.Width = 465;
                    over_lap_window.Height = 296;
                    over_lap_window.ShowInTaskbar = true;
                    over_lap_window.ResizeMode = ResizeMode.NoResize;
                    over_lap_window.Title = "叠加品种";
                    over_lap_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    over_lap_window.EnableDragging();
                    WeldalioBratenor.Current.SendActionExactPage(24992, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "叠加品种", "右键");
                    // For K charts the overlay needs a period of at least one day. Otherwise a tip
                    // is shown and no window is opened. For families other than K chart and trend,
                    // no content is set here, but the window is still shown.
                    if (family == chart_family.kChart)
                    {
                        if (module_period.IsOverDay)
                        {
                            // The shared overlap control is pointed at this chart's security and
                            // told whether it serves a trend chart before it is reused as content.
                            DrawLineTools_instance.instance.m_overlap_control._is_trend = false;
                            DrawLineTools_instance.instance.m_overlap_control.cur_security = _security;
                            over_lap_window.Content = DrawLineTools_instance.instance.m_overlap_control;
                        }
                        else
                        {
                            show_tip("不支持日线级别以下的叠加品种！");
                            over_lap_window = null;
                            return;
                        }
                    }
                    else if (family == chart_family.trend)
                    {
                        DrawLineTools_instance.instance.m_overlap_control._is_trend = true;
                        DrawLineTools_instance.instance.m_overlap_control.cur_security = _security;
                        over_lap_window.Content = DrawLineTools_instance.instance.m_overlap_control;
                    }
                    // Caption buttons exist only after loading, so minimise and maximise are
                    // hidden then. Caption double-clicks are marked handled so they go no further.
                    over_lap_window.Loaded += (sender1, o) =>
                    {
                        over_lap_window.SetTitleContent("叠加品种");
                        over_lap_window.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
                        over_lap_window.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                        over_lap_window.CaptionBar.PreviewMouseDoubleClick += (sender2, e2) =>
                        {
                            e2.Handled = true;
                        };
                    };
                    // The window is owned by the parent window and shown through
                    // `ShowDialogWithLayer`.
                    over_lap_window.Owner = this.ParentWindow as Window;
                    over_lap_window.ShowDialogWithLayer();
                };
                #endregion
            }
            #endregion
            #region  显示K线上方内容及说明
            // The item is always created, but `CreateShowCapMenu` receives it only outside the
            // multi-stock layout.
            MenuItem item_content_explain = new WeldalioMenuItem();
            if (chart_style_type != ChartGroupType.more_staock_per_one)
                CreateShowCapMenu(item_content_explain);
            #endregion
            Separator attached_seperator = new Separator() { Background = QuickBrushes.ModuleBorder, Margin = new Thickness(2) };
            this.ContextMenu.Items.Add(attached_seperator);
            // The super-handicap item exists only for trend charts, so `SuperTrade` can be null in
            // the menu-opening handler below.
            if (family == chart_family.trend)
            {
                SuperTrade = new WeldalioMenuItem();
                SuperTrade.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Common.SuperHandicap");
                this.ContextMenu.Items.Add(SuperTrade);
                SuperTrade.Click += (sender, e) =>
                {
                    // The current security travels to the super-trade page inside the navigation
                    // arguments.
                    var keyboardToolType = new KeyboardElfResultCastArgs() { new_security = this._security };
                    WeldalioBratenor.Current.SendActionInPage(24884, BratenorInputDevice.Mouse, 0, 0, "超级盘口");
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.SuperTradePage, keyboardToolType);
                };
            }

            #region  股市便签
            var item_sticky_note = new WeldalioMenuItem();
            AddMenuItemToContextMenu(item_sticky_note, true, true);
            if (CurProductType != ProductTypes.Futures)
                item_sticky_note.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MyNotes");
            else
                item_sticky_note.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MyNotesFuture");

            item_sticky_note.Click += (sender, e) =>
            {
                if (security.IsBad) return;
                // Only one note window per security may be open. The check runs before the window
                // and widget are created. Any entry in ShowedWeldalioWindows whose Tag is not a
                // Security throws on this cast.
                if (Helpers.ShowedWeldalioWindows.Any(q => (Security)(q.Tag) == this.security))
                    return;
                WeldalioWindow note_window = new WeldalioWindow(need_detect_focus: true);
                if (CurProductType != ProductTypes.Futures)
                    note_window.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MyNotes");
                else
                    note_window.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MyNotesFuture");
                note_window.Width = 500;
                note_window.Owner = Application.Current.MainWindow;
                note_window.Height = 360;
                note_window.EnableEscapeQuit();
                note_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                var stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
                // The Tag holds the security before the widget is registered, so the duplicate
                // check on a later click can match this window.
                stickyNote.Tag = this.security;
                Helpers.ShowedWeldalioWindows.Add(stickyNote);
                // On closing, the widget is unregistered so the note can be reopened. Unless Tag
                // is "IsConfirm", the user is asked whether to save an unsaved note, and Tag is
                // set to "true" before `SaveNote` runs.
                note_window.Closing += (s, e1) =>
                {
                    if (Helpers.ShowedWeldalioWindows.Any(q => (Security)(q.Tag) == (Security)((note_window.Content as Widget)).Tag))
                    {
                        Helpers.ShowedWeldalioWindows.Remove(note_window.Content as Widget);
                    }
                    if (note_window.Tag == null || (string)note_window.Tag != "IsConfirm")
                    {
                        if (((stickyNote.Content as UserControl).Content as ICloseWindow).GetIsTip() && Helpers.TipIsClose("该日记暂未保存，是否保存？") == true)
                        {
                            note_window.Tag = "true";
                            ((stickyNote.Content as UserControl).Content as ICloseWindow).SaveNote(stickyNote);
                        }
                    }
                };

                note_window.Content = stickyNote;
                // The security is handed to the note widget only once the window has loaded. The
                // title is formatted with an empty string argument.
                note_window.Loaded += (sender1, e1) =>
                {
                    (stickyNote as ISecuritySettable).security = security;
                    note_window.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
                };
                // The note window is modeless, and the action is reported after it is shown.
                note_window.Show();
                WeldalioBratenor.Current.SendActionExactPage(24926, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "股市便签", "右键");
            };
            #endregion

            #region  所属板块
            var belongs_plate_item = new WeldalioMenuItem();
            AddMenuItemToContextMenu(belongs_plate_item, true, true);
            belongs_plate_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.OwningBlock");
            // The shared window is shown first, and then its header is set by awaiting
            // `set_belongs_header(true)`. The same method is detached and reattached as the
            // `Loaded` handler, so it is subscribed exactly once however often the item is
            // clicked.
            belongs_plate_item.Click += async (sender, e) =>
            {
                WeldalioWindow window = Controls.BelongsWindow.Current.getWindow();
                window.Show();
                await set_belongs_header(true);
                window.Loaded -= set_belongs_header;
                window.Loaded += set_belongs_header;

                // 所属板块
                WeldalioBratenor.Current.SendActionExactPage(24896, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "所属板块", "右键");
            };
            #endregion;

            #region 股市预警

            var item_stock_warning = new WeldalioMenuItem();
            AddMenuItemToContextMenu(item_stock_warning, true, true);
            if (CurProductType != ProductTypes.Futures)
                item_stock_warning.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.StockWarning");
            else
                item_stock_warning.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.StockWarningFuture");

            item_stock_warning.Click += async (sender, e) =>
            {
                // The realtime request asks for the fields listed in `Warn.list_fields`.
                // `responses` is read into `dr` before `Reset` is called on it, and the dialog
                // receives `dr`.
                var responses = await NewProtocol.DataCenter.RequestRealtimeV2(_security, Warn.list_fields.Cast<QuoteField>());
                var dr = new RealtimeReplyData(responses, Warn.list_fields);
                responses.Reset();
                StockWarn.GetInstance.AddWarnDialog(security, dr, true);
                WeldalioBratenor.Current.SendActionExactPage(24915, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "股市预警", "右键");
            };
            #endregion

            // The multi-stock layout decides favourite item visibility each time the menu opens:
            // exactly one of add and remove is visible, depending on `SelfStock.Contains`. The
            // super-handicap item is always hidden there.
            if (this.chart_style_type == ChartGroupType.more_staock_per_one)
            {
                // 多股同列的右键上下文菜单
                this.ContextMenuOpening += (sender, e) =>
                {
                    if (this.ContextMenu != null)
                    {
                        if (SelfStock.Contains(security))
                        {
                            AddToFavoriteMenu.Visibility = Visibility.Collapsed;
                            RemoveFromFavouriteMenu.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            AddToFavoriteMenu.Visibility = Visibility.Visible;
                            RemoveFromFavouriteMenu.Visibility = Visibility.Collapsed;
                        }
                        if (SuperTrade != null)
                        {
                            SuperTrade.Visibility = Visibility.Collapsed;
                        }
                    }
                };
            }
            else
            {
                #region 除复权
                // The ex-rights item is always created, but it is added only outside minute K
                // charts and fund markets.
                item_chu_quan_item = new WeldalioMenuItem(){ Header = "除复权" };
                if (this.chart_style_type != ChartGroupType.minute_k && !this.security.Market.IsOneOfFund)
                {
                    this.add_chu_quan_item(this.item_chu_quan_item);
                }
                #endregion
                if (this.family == chart_family.kChart  && RuntimeMonitor.Current.IsCompanyUsers())
                {
                    #region 函数编辑器测试
                    MenuItem add_fun_1 = new WeldalioMenuItem() {Header = "添加指标"};
                    add_fun_1.Click += (sender, e) =>
                    {
                        ShowFuncEditor(sender, null);
                    };
                    #endregion
                }
            }
        }

        /// <summary>
        /// Sets the flag without reporting an action, unlike the hide handler below.
        /// </summary>
        private void OnAverigeItemClick(object sender, RoutedEventArgs e)
        {
            menu_is_show_ma_line = true;
        }

        /// <summary>
        /// Clears the moving-average flag and reports the hide action against the quotation page.
        /// </summary>
        private void OnHideAverigeItemClick(object sender, RoutedEventArgs e)
        {
            menu_is_show_ma_line = false;
            WeldalioBratenor.Current.SendActionExactPage(24909, PageNames.QuotationPage, BratenorInputDevice.Mouse, 0, 0, "隐藏均线", "右键");
        }
        #endregion
    }
}
