/*
 * Builds a two-tab stock alert panel. The first tab lists configured alerts in the shared
 * WarnManager.WDYJ_listbox, with a select-all header and add and delete buttons. The second tab
 * lists triggered results in _listBoxResultData, with a clear button. Each tab's content is built
 * on its first selection. WarnManager event handlers keep both lists in step with added, updated
 * and deleted alerts and results, and Dispose detaches four of those handlers. Deleting an alert
 * also deletes its matching results and raises ResultTriggered with an image type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Flight.Base;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Warn;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl;

/// <summary>
/// 预警控件.
/// </summary>
public class StockWarnControl : UserControlHotKeyControl, IGroupable, IDisposable
{
    /// <summary>
    /// Single shared instance, created during type initialization with CastGroup set to InLayout
    /// and exposed through GetInstance.
    /// </summary>
    private static StockWarnControl _Current = new() { CastGroup = WidgetGroups.InLayout };
    /// <summary>
    /// Twelve quote fields requested for the chosen security in Addbtn_Click. The same array goes
    /// to both the request and RealtimeReplyData, so the reply is read against exactly the fields
    /// that were asked for.
    /// </summary>
    private readonly QuoteField[] list_fields = new QuoteField[12] { QuoteField.ValuationWindId, QuoteField.ExtStaticWindTemporaryEnvironment, QuoteField.ExtStaticWindTemporaryEnvironmentRegion, QuoteField.MktTypeWindId, QuoteField.MktDate, QuoteField.LastClose, QuoteField.Open, QuoteField.ValueWindId, QuoteField.Volume, QuoteField.TurnoverRateDaily, QuoteField.Amount, QuoteField.CirculatedCapital };

    /// <summary>
    /// Tab host whose index 0 shows WDYJTag content and index 1 shows YJJGTag content;
    /// ResultTabcontrol_SelectionChanged fills each one on first selection.
    /// </summary>
    [MaybeNull]
    private WeldalioTabControl ResultTabcontrol;
    [MaybeNull]
    private TabItem WDYJTag;
    [MaybeNull]
    private TabItem YJJGTag;
    /// <summary>
    /// Select-all checkbox in the alert list header. MakeListBoxTitle replaces it on every call,
    /// and each NoticeItem keeps the instance that was current when the item was created.
    /// </summary>
    [MaybeNull]
    private CheckBox WDYJ_checkbox;
    /// <summary>
    /// Created disabled. It is enabled or disabled by the header checkbox click and by
    /// do_DeleteBtnStausHanler.
    /// </summary>
    [MaybeNull]
    private Button WDYJ_DeleteBtn;
    /// <summary>
    /// 改变结果删除状态控件.
    /// </summary>
    public Action<bool> DeleteBtnStausHanler;
    [MaybeNull]
    private ResultMessageBox _countTipBox;
    /// <summary>
    /// Result rows; new results are inserted at index 0, so the newest result sits at the top.
    /// </summary>
    [MaybeNull]
    private ListBox _listBoxResultData;

    /// <summary>
    /// Gets or sets 窗口分组标识.
    /// </summary>
    public WidgetGroup CastGroup { get; set; }

    /// <summary>
    /// Gets 获取实例.
    /// </summary>
    public static StockWarnControl GetInstance => _Current;

    /// <summary>
    /// 设置当tab中选中的tab子项.
    /// </summary>
    /// <param name="tabIndex">设置的Tabindex值.</param>
    public void SetSelectedTab(int tabIndex = 0)
    {
        // A negative or out-of-range index is ignored and leaves the current selection unchanged.
        if (tabIndex >= 0 && tabIndex < ResultTabcontrol.Items.Count)
        {
            ResultTabcontrol.SelectedIndex = tabIndex;
        }
    }

    private void WarnManager_WarnResultDataAdded(WarnType warnType, ResultData resultData)
    {
        // Results for other alert types belong to other controls and are dropped here.
        if (warnType != WarnType.Stock)
        {
            return;
        }

        // InvokeAsync queues the insert on the application's UI dispatcher, so the list is only
        // changed on the UI thread whichever thread raised the event.
        Application.Current.Dispatcher.InvokeAsync(delegate
        {
            _listBoxResultData.Items.Insert(0, new ResultItem(resultData));
        });
    }

    private void WarnManager_WarnResultDataDeleted(ResultData resultData)
    {
        ResultItem? found = null;
        // The loop has no break, so if several rows share the Id, the last one found is the one
        // removed; at most one row is removed per call.
        foreach (var item in _listBoxResultData.Items)
        {
            ResultItem? data = item as ResultItem;
            if (data is not null && data.ItemData.Id == resultData.Id)
            {
                found = data;
            }
        }

        _listBoxResultData.Items.Remove(found);
    }

    /// <summary>
    /// Stored results are removed first. Then, if no row for this alert is shown, ResultTriggered
    /// is raised with the Stock image; otherwise the row is removed from the shared alert list.
    /// </summary>
    private void WarnManager_LocalWarnDelete(WarnDataModel warnData)
    {
        RemoveYJJG(warnData);
        NoticeItem? noticeItem = GetNoticeItemByWarn(warnData);
        if (noticeItem is null)
        {
            _ = WarnManager.ResultTriggered?.Invoke(new AlertEventArgs(warnData.security, ImageType.Stock));
            return;
        }

        WarnManager.WDYJ_listbox.Items.Remove(noticeItem);
    }

    /// <summary>
    /// 查询，清除预警结果.
    /// </summary>
    /// <param name="warnData">预警参数模型.</param>
    private static void RemoveYJJG(WarnDataModel warnData)
    {
        List<ResultData> removes = new();
        List<ResultData> resultList = WarnManager.GetWarnResultDataList(WarnType.Stock);
        foreach (ResultData item in resultList)
        {
            if (item.StockCode.Equals(warnData.security.Code.ToString(), StringComparison.Ordinal)
                && item.Stockmarket.Equals(warnData.security.Market.ToString(), StringComparison.Ordinal)
                && item.ResultType == WarnHelper.WarnResultMap[warnData.warn_type]
                && item.comment.Equals(warnData.comment, StringComparison.Ordinal))
            {
                removes.Add(item);
            }
        }

        foreach (ResultData item in removes)
        {
            // Each unread result removed lowers the unread counter by one; for example, three
            // matches with two unread lower ResultCount by 2.
            if (item.UnReaded)
            {
                WarnManager.ResultCount--;
            }

            _ = WarnManager.DeleteWarnResultData(item);
        }

        // Second pass over the same resultList using the same match. It deletes whatever still
        // matches but leaves ResultCount unchanged.
        List<ResultData> removes2 = new();
        foreach (ResultData item in resultList)
        {
            if (item.StockCode.Equals(warnData.security.Code.ToString(), StringComparison.Ordinal)
                && item.Stockmarket.Equals(warnData.security.Market.ToString(), StringComparison.Ordinal)
                && item.ResultType == WarnHelper.WarnResultMap[warnData.warn_type]
                && item.comment.Equals(warnData.comment, StringComparison.Ordinal))
            {
                removes2.Add(item);
            }
        }

        foreach (ResultData item in removes2)
        {
            _ = WarnManager.DeleteWarnResultData(item);
        }

        // Raised once per cleared alert with the Gray image, after all matching results are gone.
        _ = WarnManager.ResultTriggered?.Invoke(new AlertEventArgs(warnData.security, ImageType.Gray));
    }

    private void WarnManager_LocalWarnUpdate(WarnDataModel warnData)
    {
        NoticeItem? noticeItem = GetNoticeItemByWarn(warnData);
        noticeItem?.UpdateNoticeItem(warnData);
    }

    private void WarnManager_LocalWarnAdd(WarnDataModel warnData)
    {
        WarnManager.WDYJ_listbox.Items.Insert(0, new NoticeItem(WDYJ_checkbox, warnData));
    }

    private void Result_window_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
    {
        // Tab flips between the two tabs. Only a move to the result tab sends the action record
        // with module path "stock_warn".
        if (e.Key == Key.Tab)
        {
            if (ResultTabcontrol.SelectedIndex == 0)
            {
                ResultTabcontrol.SelectedIndex = 1;
                BratenorControl.SendActionByModulePath(24858, "stock_warn", new BratenorKeyInput { Key_value = 9 }, BratenorMouseInput.NoneMouse, "预警结果", "股票预警");
            }
            else
            {
                ResultTabcontrol.SelectedIndex = 0;
            }
        }
    }

    private void YJJG_listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selecting a result row marks it as read through ResultItem.ReadItem.
        if (_listBoxResultData.SelectedItem is ResultItem temp)
        {
            temp.ReadItem();
        }
    }

    /// <summary>
    /// Declared async void because it is an event handler. Every exception, including one from the
    /// awaited alert-list load, is caught and logged so it never escapes to the dispatcher.
    /// </summary>
    private async void ResultTabcontrol_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Sends the action record only when the result tab is selected while the mouse is over
            // the tab control. Keyboard switches are recorded by the Tab key handler instead.
            if (sender is WeldalioTabControl tabControl && e.Source is WeldalioTabControl && tabControl.IsMouseOver && tabControl.SelectedIndex == 1)
            {
                BratenorControl.SendActionByModulePath(24842, "stock_warn", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "预警结果", "股票预警");
            }

            // SelectionChanged is a bubbling routed event, so selection changes in the inner list
            // boxes also arrive here. Comparing e.Source keeps those from being treated as tab
            // switches.
            if (e.Source == ResultTabcontrol)
            {
                // Content is built only while it is still null, so each tab is built once and
                // later switches reuse it.
                if (ResultTabcontrol.SelectedIndex == 0 && WDYJTag.Content == null)
                {
                    WDYJTag.Content = await MakeWDYJTabItemContent();
                }

                if (ResultTabcontrol.SelectedIndex == 1 && YJJGTag.Content == null)
                {
                    YJJGTag.Content = MakeYJJGTabItemContent();
                }
            }
        }
        catch (Exception ex)
        {
            _ = APMLogger.AddQuoteExceptionAndLocal(ex, nameof(StockWarnControl) + '.' + nameof(ResultTabcontrol_SelectionChanged));
        }
    }

    /// <summary>
    /// Builds the alert tab, top to bottom: header row, shared alert list, then a button row with
    /// Add on the left and Delete on the right. The rows are reloaded from
    /// WarnManager.GetWarnDataListAsync.
    /// </summary>
    private async Task<DockPanel?> MakeWDYJTabItemContent()
    {
        DockPanel dockMain = new()
        {
            LastChildFill = false,
            Margin = new Thickness(0, 0, 0, 0)
        };

        try
        {
            dockMain.SetBackgroundKey(BrushKeys.F2);

            Button addbtn = make_button("StockWarn.WarnAdd");
            // The chained assignment also sets this control's own Margin to the same thickness.
            addbtn.Margin = Margin = new Thickness(2, 5, 0, 0);
            WDYJ_DeleteBtn = make_button("StockWarn.WarnDelete");
            WDYJ_DeleteBtn.IsEnabled = false;
            WDYJ_DeleteBtn.Margin = new Thickness(10, 5, 0, 0);

            // Must run before the rows are created, because it creates WDYJ_checkbox and every
            // NoticeItem below is built with that checkbox.
            DockPanel dok_top = MakeListBoxTitle(WarnManager.WDYJ_listbox, "StockWarn.TitleCondition", "StockWarn.TitleMode", "StockWarn.TitleStatu", "StockWarn.TitleOperation");
            // Clearing first means a rebuild shows each stored alert once instead of adding it
            // again to the shared list.
            WarnManager.WDYJ_listbox.Items.Clear();
            List<WarnDataModel> wdata = await WarnManager.GetWarnDataListAsync(WarnType.Stock);
            foreach (WarnDataModel data in wdata)
            {
                _ = WarnManager.WDYJ_listbox.Items.Add(new NoticeItem(WDYJ_checkbox, data));
            }

            DockPanel dok_bottom = new()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                LastChildFill = false
            };

            addbtn.Click += Addbtn_Click;

            // Collects the warn data of every row whose checkbox is ticked and passes the list to
            // WarnManager.DeleteWarnDataList; the returned value is discarded.
            WDYJ_DeleteBtn.Click += (object? sender, RoutedEventArgs e) =>
            {
                List<WarnDataModel> deletelist = new();
                foreach (var item in WarnManager.WDYJ_listbox.Items)
                {
                    NoticeItem temp = (NoticeItem)item;
                    // Every list item is cast directly to NoticeItem, and IsChecked.Value needs a
                    // non-null IsChecked.
                    if (((CheckBox)temp.Checkbox).IsChecked.Value)
                    {
                        deletelist.Add(temp.WarnData);
                    }
                }

                _ = WarnManager.DeleteWarnDataList(deletelist);
                // If the list is already empty when this runs, the select-all box is unticked.
                if (WarnManager.WDYJ_listbox.Items.Count == 0)
                {
                    WDYJ_checkbox.IsChecked = false;
                }
            };

            // Every child docks Top with LastChildFill false, so header, list and buttons stack
            // vertically at their natural heights.
            DockPanel.SetDock(dok_top, Dock.Top);
            DockPanel.SetDock(WarnManager.WDYJ_listbox, Dock.Top);
            DockPanel.SetDock(dok_bottom, Dock.Top);
            dockMain.Children.Add(dok_top);
            dockMain.Children.Add(WarnManager.WDYJ_listbox);
            dockMain.Children.Add(dok_bottom);

            DockPanel.SetDock(addbtn, Dock.Left);
            DockPanel.SetDock(WDYJ_DeleteBtn, Dock.Right);
            dok_bottom.Children.Add(addbtn);
            dok_bottom.Children.Add(WDYJ_DeleteBtn);
        }
        catch (Exception ex)
        {
            // On failure the error is logged and the panel built so far is returned, so the tab
            // still gets content, possibly incomplete.
            ex.AddQuoteExceptionAndLocal("StockWarnControl.InitWDYJTabItemContent");
        }

        return dockMain;
    }

    /// <summary>
    /// Resolves the current stock security from IWarnManagerService and fetches its realtime quote
    /// for list_fields. Only when data comes back does it record the action and open the add-alert
    /// dialog, owned by the button's window.
    /// </summary>
    private async void Addbtn_Click(object? sender, RoutedEventArgs e)
    {
        try
        {
            IWarnManagerService warnManagerService = AppService.GetService<IWarnManagerService>();
            Security security = warnManagerService.GetWarnSecurity(WarnType.Stock).ToModel();

            IEnumerable<DataResponseV2> response = await DataCenterWrap.RequestRealtimeV2(new List<Security> { security }, list_fields);
            RealtimeReplyData realtimeReply = new(response, list_fields);
            response.Reset();
            // With no quote data the method returns without recording the action and without
            // opening the dialog.
            if (realtimeReply.data.Count == 0)
            {
                return;
            }

            BratenorControl.SendActionByModulePath(24859, "stock_warn", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "添加预警", "股票预警");
            Button? button = sender as Button;
            _ = WarnControlManager.OpenAddWarnDialog(security, realtimeReply, isLoadLocalData: true, Window.GetWindow(button));
        }
        catch (Exception ex)
        {
            ex.AddQuoteExceptionAndLocal("StockWarn." + nameof(Addbtn_Click));
        }
    }

    /// <summary>
    /// Builds the result tab: a six-column header, the result list filled from the stored stock
    /// results in their stored order, then a bottom row with the clear button.
    /// </summary>
    private DockPanel MakeYJJGTabItemContent()
    {
        // 添加主Panel
        DockPanel dockMain = new()
        {
            LastChildFill = false,
            Margin = new Thickness(0, 0, 0, 0)
        };

        dockMain.SetBackgroundKey(BrushKeys.F2);

        // 创建标题栏
        DockPanel dock_top = MakeResultListBoxTitle("StockWarn.TitleName", "StockWarn.TitleType", "StockWarn.TitleCondition", "StockWarn.TitlePrice", "StockWarn.TitleTime", "StockWarn.TitleOperation");

        // 添加Panel和按钮栏
        DockPanel dock_bottom = new()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            LastChildFill = false
        };

        // 添加按钮
        Button clearbtn = make_button("StockWarn.WarnClear");
        // The chained assignment sets this control's own Margin as well as the button's.
        base.Margin = clearbtn.Margin = new Thickness(2, 5, 0, 0);
        // Hooked to PreviewMouseLeftButtonDown instead of Click, so only a left mouse press
        // triggers it. The handler empties the shown list, clears the stored stock results, zeroes
        // ResultCount, raises ResultTriggered with ClearGray and BadSecurity, and then raises the
        // warning-line and ResultReaded notifications.
        clearbtn.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(delegate
        {
            _listBoxResultData.Items.Clear();
            _ = WarnManager.ClearWarnResultData(WarnType.Stock);
            WarnManager.ResultCount = 0;
            _ = WarnManager.ResultTriggered?.Invoke(new AlertEventArgs(Security.BadSecurity, ImageType.ClearGray));
            AppService.ConsoleEvent.InvokeWarningLineChanged();
            WarnManager.ResultReaded?.Invoke(WarnType.Stock);
        });

        // Cleared before refilling, so rebuilding the tab does not duplicate result rows.
        _listBoxResultData.Items.Clear();
        foreach (var data in WarnManager.GetWarnResultDataList(WarnType.Stock))
        {
            _listBoxResultData.Items.Add(new ResultItem(data));
        }

        DockPanel.SetDock(dock_top, Dock.Top);
        DockPanel.SetDock(_listBoxResultData, Dock.Top);
        DockPanel.SetDock(dock_bottom, Dock.Top);

        DockPanel.SetDock(clearbtn, Dock.Left);
        dock_bottom.Children.Add(clearbtn);

        // 添加控件到主界面
        dockMain.Children.Add(dock_top);
        dockMain.Children.Add(_listBoxResultData);
        dockMain.Children.Add(dock_bottom);

        return dockMain;
    }

    /// <summary>
    /// Header for the result list: six left-docked text blocks with widths 140, 70, 160, 70, 130
    /// and natural width, each given its text by a UI text key. LastChildFill is false, so the last
    /// column keeps its own width.
    /// </summary>
    private static DockPanel MakeResultListBoxTitle(string headerKey, string styleKey, string conditionKey, string valueKey, string timeKey, string otherKey)
    {
        DockPanel result = new()
        {
            Height = 28,
            VerticalAlignment = VerticalAlignment.Center,
            LastChildFill = false,
            Margin = new Thickness(0, 0, 0, 0)
        };

        result.SetBackgroundKey(BrushKeys.F2);

        TextBlock ResultHeadertitle = new()
        {
            Width = 140,
            TextAlignment = System.Windows.TextAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 0, 0)
        };
        ResultHeadertitle.SetUIText(headerKey);
        TextBlock ResultStyletitle = new()
        {
            Width = 70,
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        ResultStyletitle.SetUIText(styleKey);
        TextBlock ResultConditiontitle = new()
        {
            Width = 160,
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = System.Windows.TextAlignment.Left
        };
        ResultConditiontitle.SetUIText(conditionKey);
        TextBlock ResultValuetitle = new()
        {
            Width = 70,
            TextAlignment = System.Windows.TextAlignment.Left,
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        ResultValuetitle.SetUIText(valueKey);
        TextBlock ResultTimetitle = new()
        {
            Width = 130,
            TextAlignment = System.Windows.TextAlignment.Right,
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        ResultTimetitle.SetUIText(timeKey);
        TextBlock ResultOtherOptiontitle = new()
        {
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        ResultOtherOptiontitle.SetUIText(otherKey);

        DockPanel.SetDock(ResultHeadertitle, Dock.Left);
        DockPanel.SetDock(ResultStyletitle, Dock.Left);
        DockPanel.SetDock(ResultConditiontitle, Dock.Left);
        DockPanel.SetDock(ResultValuetitle, Dock.Left);
        DockPanel.SetDock(ResultTimetitle, Dock.Left);
        DockPanel.SetDock(ResultOtherOptiontitle, Dock.Left);

        result.Children.Add(ResultHeadertitle);
        result.Children.Add(ResultStyletitle);
        result.Children.Add(ResultConditiontitle);
        result.Children.Add(ResultValuetitle);
        result.Children.Add(ResultTimetitle);
        result.Children.Add(ResultOtherOptiontitle);

        return result;
    }

    /// <summary>
    /// Centred button whose content comes from the given resource key through SetContentKey.
    /// </summary>
    private static Button make_button(string contentKey)
    {
        Button button_temp = new()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        button_temp.SetContentKey(contentKey);
        return button_temp;
    }

    /// <summary>
    /// Builds the alert list header and, as a side effect, assigns a new WDYJ_checkbox whose click
    /// ticks or unticks every row checkbox in lisbox and enables or disables the delete button to
    /// match.
    /// </summary>
    private DockPanel MakeListBoxTitle(ListBox lisbox, string conditionKey, string styleKey, string statusKey, string otherKey)
    {
        DockPanel WDYJ_top = new()
        {
            Height = 28,
            VerticalAlignment = VerticalAlignment.Center,
            LastChildFill = true,
            Margin = new Thickness(0, 0, 0, 0)
        };

        WDYJ_top.SetBackgroundKey(BrushKeys.F2);

        StockWarnControl that = this;

        that.WDYJ_checkbox = new()
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(4, 0, 0, 0),
            IsTabStop = false
        };

        WDYJ_checkbox.Click += (object? sender, RoutedEventArgs e) =>
        {
            // Every item in lisbox must be a NoticeItem with a CheckBox, because each one is cast
            // without a check.
            if (WDYJ_checkbox.IsChecked == true)
            {
                foreach (var noticeitem in lisbox.Items)
                {
                    ((CheckBox)(noticeitem as NoticeItem).Checkbox).IsChecked = true;
                }

                WDYJ_DeleteBtn.IsEnabled = true;
            }
            else
            {
                foreach (var noticeitem in lisbox.Items)
                {
                    ((CheckBox)(noticeitem as NoticeItem).Checkbox).IsChecked = false;
                }

                WDYJ_DeleteBtn.IsEnabled = false;
            }
        };

        TextBlock Conditiontitle = new()
        {
            Width = 140,
            TextAlignment = System.Windows.TextAlignment.Left
        };
        // This title text becomes the select-all checkbox's content, so it sits beside the box.
        Conditiontitle.SetTextKey("StockWarn.TitleName");
        // Marking PreviewMouseDown as handled on the title keeps a click on the text from toggling
        // the select-all checkbox; only a click on the box itself does.
        Conditiontitle.PreviewMouseDown += (object? sender, MouseButtonEventArgs e) =>
        {
            e.Handled = true;
        };

        TextBlock Styletitle = new()
        {
            Width = 160,
            Margin = new Thickness(10, 0, 0, 0),
            TextAlignment = System.Windows.TextAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        // The remaining columns take the keys in argument order: conditionKey, styleKey,
        // statusKey, then otherKey, whatever the variable names suggest.
        Styletitle.SetUIText(conditionKey);

        TextBlock Statustitle = new()
        {
            Width = 160,
            TextAlignment = System.Windows.TextAlignment.Left,
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Statustitle.SetUIText(styleKey);

        TextBlock OtherOptiontitle = new()
        {
            Width = 60,
            TextAlignment = System.Windows.TextAlignment.Left,
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        OtherOptiontitle.SetUIText(statusKey);

        // LastChildFill is true for this header, so this last, width-less block stretches over the
        // rest of the row with right-aligned text.
        TextBlock OtherOptiontitle2 = new()
        {
            TextAlignment = System.Windows.TextAlignment.Right,
            Margin = new Thickness(-5, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        OtherOptiontitle2.SetUIText(otherKey);

        WDYJ_checkbox.Content = Conditiontitle;

        DockPanel.SetDock(WDYJ_checkbox, Dock.Left);
        DockPanel.SetDock(Styletitle, Dock.Left);
        DockPanel.SetDock(Statustitle, Dock.Left);
        DockPanel.SetDock(OtherOptiontitle, Dock.Left);
        DockPanel.SetDock(OtherOptiontitle2, Dock.Left);

        WDYJ_top.Children.Add(WDYJ_checkbox);
        WDYJ_top.Children.Add(Styletitle);
        WDYJ_top.Children.Add(Statustitle);
        WDYJ_top.Children.Add(OtherOptiontitle);
        WDYJ_top.Children.Add(OtherOptiontitle2);
        return WDYJ_top;
    }

    /// <summary>
    /// Enables the delete button when the flag is true and disables it otherwise.
    /// </summary>
    private void do_DeleteBtnStausHanler(bool Ischecked)
    {
        if (Ischecked)
        {
            WDYJ_DeleteBtn.IsEnabled = true;
        }
        else
        {
            WDYJ_DeleteBtn.IsEnabled = false;
        }
    }

    /// <summary>
    /// Returns the first row in the shared alert list whose WarnId equals the given alert's, or
    /// null when there is none.
    /// </summary>
    private static NoticeItem? GetNoticeItemByWarn(WarnDataModel data)
    {
        NoticeItem? result = null;

        foreach (var item in WarnManager.WDYJ_listbox.Items)
        {
            NoticeItem? noticeItem = item as NoticeItem;
            if (noticeItem is not null && noticeItem.WarnData.WarnId == data.WarnId)
            {
                result = noticeItem;
                break;
            }
        }

        return result;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // The removal works even though new delegate instances are created here, because delegates
        // are equal when their target and method match.
        WarnManager.LocalWarnAdd -= new Action<WarnDataModel>(WarnManager_LocalWarnAdd);
        WarnManager.LocalWarnUpdate -= new Action<WarnDataModel>(WarnManager_LocalWarnUpdate);
        WarnManager.LocalWarnDelete -= new Action<WarnDataModel>(WarnManager_LocalWarnDelete);
        WarnManager.WarnResultDataDeleted -= new Action<ResultData>(WarnManager_WarnResultDataDeleted);
    }
}
