/*
 * Handles calls from web pages hosted in a CefSharp browser, most taking a loosely typed
 * dictionary and answering through cefWebCenter success or error calls or stored JavaScript
 * callbacks. addStockToBlockDoneUi turns pipe-separated code and market lists into securities,
 * builds a context menu through InitSockBlockItems, then labels or hides its slots from the
 * current block list and opens it at the mouse. registerEventNotify keeps callbacks per event type
 * in EventCallbackRegistors, and triggerEvent and syncEventNotify later look up the first one of a
 * type to push data or the theme name. The remaining handlers return draw-line settings or data,
 * show a tip, close the web window, open feedback, or post a key command to the UI thread.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {

        /// <summary>
        /// 解析接口入参，控制ui显示
        /// </summary>
        private void addStockToBlockDoneUi(object dic = null)
        {
            try
            {
                // Clearing the menu here means the check below always builds a new menu, so its
                // click handlers capture this call's security list.
                StockBlockMenu = null;
                var codelist = new List<Code>();
                var marketlist = new List<Market>();
                CefSharp.IJavascriptCallback successCallback = null;

                // 构建list
                var sec_list = new List<Security>();
                if (dic is IDictionary<string, object> values)
                {
                    if (values.ContainsKey("stocklist"))
                    {
                        // Empty pieces are skipped, so "600000|000001|" yields two codes.
                        var strs = values["stocklist"].ToString().Split('|');
                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(strs[i]))
                            {
                                codelist.Add(new Code(strs[i]));
                            }
                        }
                    }
                    if (values.ContainsKey("marketlist"))
                    {
                        var strs = values["marketlist"].ToString().Split('|');
                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(strs[i]))
                            {
                                // A piece that Market.Parse rejects throws into the catch below
                                // and is reported to the page.
                                marketlist.Add(Market.Parse(strs[i]));
                            }
                        }
                    }
                    if (values.ContainsKey("success"))
                    {
                        successCallback = values["success"] as CefSharp.IJavascriptCallback;
                    }
                    // Markets and codes pair by index, market text first; when the counts differ
                    // no security is built, so no menu opens and the success callback is never
                    // called.
                    if (codelist.Count == marketlist.Count)
                    {
                        for (int i = 0; i < codelist.Count; i++)
                        {
                            sec_list.Add(Security.FromString(marketlist[i].ToString() + codelist[i].ToString()));
                        }
                    }
                }

                // With a missing or non-dictionary argument the list is also empty and the call
                // silently does nothing.
                if (sec_list.Count > 0)
                {
                    if (StockBlockMenu == null)
                    {
                        StockBlockMenu = new ContextMenu();
                        m_CefWinformBrowser.ContextMenu = StockBlockMenu;
                        InitSockBlockItems(sec_list);
                    }

                    // 显示已有板块
                    int n = 0;
                    // Existing blocks fill the first slots in list order, at most MaxCount of
                    // them; Tag keeps the block so the slot's click handler can read its id.
                    var bLst = BlockStockManager.current.GetBlockList();
                    foreach (var item in bLst)
                    {
                        if (n >= BlockStockManager.current.MaxCount)
                        {
                            break;
                        }
                        // The first MaxCount items are the MenuItems InitSockBlockItems created,
                        // so indexing by n is valid while n < MaxCount.
                        var menu_item = StockBlockMenu.Items[n] as MenuItem;
                        menu_item.Visibility = Visibility.Visible;
                        menu_item.Header = item.name;
                        menu_item.Tag = item;
                        n++;
                    }

                    // 倒数第二项为分割线，最后一项为新建板块
                    if (StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] is Separator separator)
                    {
                        // With no blocks the separator is hidden and only the create entry is
                        // visible.
                        separator.Visibility = n == 0 ? Visibility.Collapsed : Visibility.Visible;
                    }

                    // 隐藏多余项
                    while (n < BlockStockManager.current.MaxCount)
                    {
                        (StockBlockMenu.Items[n] as MenuItem).Visibility = Visibility.Collapsed;
                        n++;
                    }

                    m_CefWinformBrowser.ContextMenu.Placement = PlacementMode.MousePoint;
                    m_CefWinformBrowser.ContextMenu.IsOpen = true;

                    // The page is told true as soon as the menu opens, not once a block is picked.
                    if (successCallback != null && !successCallback.IsDisposed)
                    {
                        successCallback.ExecuteAsync(true);
                    }
                }

            }
            catch (Exception e)
            {
                // The original argument is passed back so the error reaches the page that made the
                // call.
                cefWebCenter.CallError(dic, e.Message);
            }
        }
        /// <summary>
        /// Adds MaxCount empty block slots, then a separator, then the create-block entry; this
        /// order is what lets the caller address slots by index and find the separator at Count -
        /// 2.
        /// </summary>
        void InitSockBlockItems(List<Security> list_sec)
        {
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                var menu_item = new MenuItem();
                StockBlockMenu.Items.Add(menu_item);
                menu_item.Click += (sender, e) =>
                {
                    // Tag is set by the caller before the menu opens, so the slot maps to the
                    // block it currently displays.
                    var block_sub = (sender as MenuItem).Tag as BlockStockSubItem;

                    // The update is announced only after the securities are added, so listeners
                    // see the new members.
                    BlockStockManager.current.AddSecurityToBlock(block_sub.id, list_sec);
                    BlockStockManager.current.NotifyUpdate();

                    // Bratenor
                    WeldalioBratenor.Current.SendActionInPage(24865, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[] { "加入板块股", "右键" });
                };
            }

            var separator = new Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            separator.SetBackgroundKey(BrushKeys.L2);
            StockBlockMenu.Items.Add(separator);

            var createBlockMenu = new MenuItem();
            createBlockMenu.set_header_text("SecurityGrid.CreatNewBlock");
            createBlockMenu.Click += (sender, e) =>
            {
                // Creation is refused with a tip once the block count has reached MaxCount.
                if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
                {
                    Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(m_CefWinformBrowser));
                    return;
                }

                var block = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(m_CefWinformBrowser));

                // When the dialog result is usable the new block is inserted at position 0 and
                // then filled with the captured securities.
                if (!block.IsBad)
                {
                    BlockStockManager.current.InsertBlock(block.name, block.id, 0);
                    var list = list_sec;
                    if (list.Count > 0)
                    {
                        BlockStockManager.current.AddSecurityToBlock(block.id, list);
                        BlockStockManager.current.NotifyUpdate();
                    }

                    // Bratenor
                    WeldalioBratenor.Current.SendActionInPage(24845, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new string[] { "新建板块", "右键" });
                }
            };
            StockBlockMenu.Items.Add(createBlockMenu);
        }

        /// <summary>
        /// web触发事件
        /// </summary>
        public void triggerEvent(object dic = null)
        {
            try
            {
                // Only the "data" entry is serialized and wrapped as a one-element array text,
                // e.g. data {"a":1} is sent as ['{"a":1}']; a missing entry throws and is only
                // logged.
                var data = System.Text.Json.JsonSerializer.Serialize((dic as IDictionary<string, object>)["data"]);
                string type = cefWebCenter.get_instance().getStringProperty(dic, "type");
                // An unknown type leaves list null, so nothing is sent; otherwise only the first
                // registered callback receives the event.
                cefWebCenter.get_instance().EventCallbackRegistors.TryGetValue(type, out var list);
                list?.FirstOrDefault()?.ExecuteAsync("['" + data + "']");
            }
            catch (Exception e)
            {
                Logger.Error("triggerEvent回调失败" + e.Message, true);
            }
        }

        /// <summary>
        /// web注册事件
        /// </summary>
        public void registerEventNotify(object dic = null)
        {
            try
            {
                // Registration happens only when the page supplied a success callback; without one
                // the call is ignored.
                IJavascriptCallback success = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                string type = cefWebCenter.get_instance().getStringProperty(dic, "type");
                if (success != null)
                {
                    // The latest registration is also kept as the single event_callback/type.
                    // Callbacks of the type that are disposed or can no longer run are dropped before
                    // the new one is appended; live ones of other pages stay.
                    cefWebCenter.get_instance().event_callback = success;
                    cefWebCenter.get_instance().type = type;
                    if (cefWebCenter.get_instance().EventCallbackRegistors.ContainsKey(type))
                    {
                        cefWebCenter.get_instance().EventCallbackRegistors[type].RemoveAll(c => c.IsDisposed || !c.CanExecute);
                        cefWebCenter.get_instance().EventCallbackRegistors[type].Add(success);
                    }
                    else
                    {
                        // The first registration of a type starts its list.
                        cefWebCenter.get_instance().EventCallbackRegistors[type] = new List<IJavascriptCallback> { success };
                    }
                }
            }
            catch (Exception e)
            {
                cefWebCenter.CallError(dic, e.Message);
            }
        }

        /// <summary>
        /// web注册事件_主动通知
        /// </summary>
        public void syncEventNotify(object dic = null)
        {
            try
            {
                string type = cefWebCenter.get_instance().getStringProperty(dic, "type");
                // Like triggerEvent, only the first callback stored for the type is notified.
                cefWebCenter.get_instance().EventCallbackRegistors.TryGetValue(type, out var list);
                // Sends the raw theme name, such as "ThemeDark", not the mapped value from
                // getJalsavanTheme.
                list?.FirstOrDefault()?.ExecuteAsync(Theme.LastThemeName);
            }
            catch (Exception e)
            {
                Logger.Error("web皮肤初始化失败" + e.Message, true);
            }
        }

        private string RequestSource
        {
            get
            {
                // Built once and then cached, e.g. exe version 1.2.3 gives "jalsavan-pc-voyage_1.2.3".
                if (string.IsNullOrEmpty(_requestSource))
                {
                    var exeVersionNum = AppHelpers.GetExeVersion();
                    _requestSource = "jalsavan-pc-voyage_" + exeVersionNum;
                }

                return _requestSource;
            }
        }
        /// <summary>
        /// 返回画线配置接口
        /// </summary>
        public void getDrawLineConfigInfo(object dic = null)
        {
            try
            {
                // The JSON is built by hand from the cached request source, e.g.
                // {"requestSource":"jalsavan-pc-voyage_1.2.3"}.
                cefWebCenter.CallSuccess(dic, "{\"requestSource\":\"" + RequestSource + "\"}");
            }
            catch (Exception e)
            {
                Logger.Error("GetDrawLineData share drawline get data error" + e.Message, true);
            }
        }


        public void getDrawLineData(object dic = null)
        {
            try
            {
                // The browser's user_data must hold a string; any other object throws a cast error
                // that is only logged, and the page gets no answer.
                var sec = (string)m_CefWinformBrowser.user_data;
                cefWebCenter.CallSuccess(dic, sec);
            }
            catch (Exception e)
            {
                Logger.Error("GetDrawLineData share drawline get data error" + e.Message, true);
            }
        }

        public void drawLineShareSuccessNotify(object dic = null)
        {
            // Posted to the UI dispatcher, so this returns before the tip is shown, and nothing is
            // shown if the browser's Tag is not a FrameworkElement.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
           {
               var aimElement = m_CefWinformBrowser.Tag as FrameworkElement;
               if (aimElement != null)
               {
                   // The tip sits above the target, offset to the middle of its width.
                   TippBox.Show("Drawline.SharePublished", "", aimElement, PlacementMode.Top, 120, aimElement.ActualWidth / 2, 3);
               }
           }), System.Array.Empty<object>());
        }

        /// <summary>
        /// 关闭K线区的弹窗，仅在悬浮窗中点击全屏时使用
        /// </summary>
        public void CloseClientPopWnd(object dic = null)
        {
            // The dictionary argument is not read; the call only closes the browser's web window.
            m_CefWinformBrowser.CloseWebWindow();
        }

        public string getJalsavanTheme(object dic = null)
        {
            var theme_str = ThemeHelpers.GetWebTheme();
            // The theme is wrapped in a small JSON object, which is both sent to the page and
            // returned to the caller.
            theme_str = "{\"platform\": \"weldalio\", \"theme\": \"" + theme_str + "\"}";
            cefWebCenter.CallSuccess(dic, theme_str);
            return theme_str;
        }

        public void openIntegrateFeedBack(object dic = null)
        {
            // Posted to the UI thread, so the feedback window opens after this call returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Helpers.ShowFeedbackWindow();
            }));
        }

        public void circleDrawForAime(object dic = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //参考ContextMenu_aim
                var temp = new key_down_cast_args_ext
                {
                    sender = this,
                    e = null,
                    ModifierKeys = ModifierKeys.Alt,
                    InputKey = Key.S,
                };

                // The app key-down command runs against the main window as if the user had pressed
                // the keys.
                ConsoleCommands.app_key_down_apply_command.command.Execute(temp, Application.Current.MainWindow);
            }));
        }
        /// <summary>
        /// 执行aime工具调用
        /// </summary>
        /// <param name="functionCallAction">工具调用数组</param>
        /// <returns>工具执行结果</returns>
        private Task<JObject> ExecuteToolCallsAsync(JArray functionCallAction, CefSharp.IJavascriptCallback callback)
        {
            // Delegates to ProcessToolCalls, passing the page callback through unchanged.
            return ProcessToolCalls(functionCallAction, callback);
        }
    }
}
