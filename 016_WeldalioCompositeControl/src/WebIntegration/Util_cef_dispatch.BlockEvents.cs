/*
 * Handles calls from browser-page script that add securities to a user's stock block through a WPF
 * context menu, and that register, unregister and fire event-notification callbacks.
 * addStockToBlockDoneUi turns pipe-separated stock and market lists into securities. It then
 * rebuilds StockBlockMenu through InitSockBlockItems, relabels the menu's slots from
 * BlockStockManager.current and opens it at the mouse. Click handlers add the captured securities
 * to the chosen block or to a newly created one. Notification callbacks are stored in cefWebCenter
 * under the browser's user_data plus the type, except type 26, which uses a shared key that
 * eventExNotify looks up and invokes.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        void addStockToBlockDoneUi(dynamic dic = null)
        {
            try
            {
                // Resetting to null makes the null check below always true, so each call that
                // yields securities builds a new menu whose handlers capture this call's
                // securities, and that menu replaces the browser's context menu.
                StockBlockMenu = null;
                List<Weldalio.Core.Code> list_stockCode = new List<Weldalio.Core.Code>();
                List<Weldalio.Core.Market> list_market = new List<Weldalio.Core.Market>();
                List<Weldalio.Core.Security> list_sec = new List<Weldalio.Core.Security>();
                IJavascriptCallback success = null;
                // If dic is not a dictionary, every list stays empty, nothing is shown and success
                // is never called.
                if (dic is IDictionary<string, object>)
                {
                    IDictionary<string, object> info = dic as IDictionary<string, object>;
                    if (info.ContainsKey("stocklist"))
                    {
                        // Empty segments are skipped, so "600000||000001|" yields two codes.
                        string[] strstocklist = info["stocklist"].ToString().Split('|');
                        for (int i = 0; i < strstocklist.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(strstocklist[i]))
                            {
                                list_stockCode.Add(new Weldalio.Core.Code(strstocklist[i]));
                            }
                        }
                    }
                    if (info.ContainsKey("marketlist"))
                    {
                        string[] strmarketlist = info["marketlist"].ToString().Split('|');
                        for (int i = 0; i < strmarketlist.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(strmarketlist[i]))
                            {
                                // A Market.Parse failure lands in the catch block below and goes
                                // to the page's error callback.
                                list_market.Add(Core.Market.Parse(strmarketlist[i]));
                            }
                        }
                    }
                    if (info.ContainsKey("success"))
                    {
                        success = info["success"] as IJavascriptCallback;
                    }
                    // Codes and markets are paired by index. If the counts differ, for example two
                    // codes and one market, no securities are built and the menu is not shown.
                    if (list_stockCode.Count == list_market.Count)//存在stock与市场不一致的情况
                    {
                        for (int i = 0; i < list_stockCode.Count; i++)
                        {
                            // Each security string is the market text followed directly by the
                            // code text.
                            list_sec.Add(Core.Security.FromString((list_market[i]).ToString() + (list_stockCode[i]).ToString()));
                        }
                    }
                }                
                if (list_sec.Count > 0)
                {
                    if (StockBlockMenu == null)
                    {
                        StockBlockMenu = new System.Windows.Controls.ContextMenu();
                        this.m_CefWinformBrowser.ContextMenu = StockBlockMenu;
                        // The menu ends up with MaxCount block slots, then a separator, then the
                        // create-block item, so the separator always sits at Count - 2.
                        this.InitSockBlockItems(list_sec);
                    }

                    // blockIndex counts the slots filled so far and is capped at MaxCount because
                    // only that many slots exist.
                    int blockIndex = 0;
                    var items = Weldalio.Sdk.BlockStockManager.current.GetBlockList();
                    foreach (Weldalio.Sdk.BlockStockSubItem item in items)
                    {
                        if (blockIndex >= Weldalio.Sdk.BlockStockManager.current.MaxCount)
                            break;

                        var menu = StockBlockMenu.Items[blockIndex] as System.Windows.Controls.MenuItem;
                        menu.Visibility = System.Windows.Visibility.Visible;
                        menu.Header = item.name;
                        // The Tag carries the block into the slot's click handler, which reads its
                        // id as the target.
                        menu.Tag = item;

                        blockIndex++;
                    }

                    var separator = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as System.Windows.Controls.Separator;
                    if (separator != null)
                    {
                        // With no blocks, hiding the separator leaves only the create-block item
                        // visible.
                        if (blockIndex == 0)
                        {
                            separator.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            separator.Visibility = System.Windows.Visibility.Visible;
                        }
                    }

                    // Unused slots are hidden. For example, with MaxCount 10 and 3 blocks, slots 3
                    // through 9 are collapsed.
                    while (blockIndex < Weldalio.Sdk.BlockStockManager.current.MaxCount)
                    {
                        (StockBlockMenu.Items[blockIndex] as System.Windows.Controls.MenuItem).Visibility = System.Windows.Visibility.Collapsed;
                        ++blockIndex;
                    }

                    this.m_CefWinformBrowser.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    this.m_CefWinformBrowser.ContextMenu.IsOpen = true;                   
                    // success receives true as soon as the menu opens, before the user picks
                    // anything.
                    if (success != null && !success.IsDisposed)
                    {
                        success.ExecuteAsync(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message goes to the page's "error" callback. Without a dictionary
                // or an "error" key, the failure passes silently.
                if (dic is IDictionary<string, object>)
                {
                    var parameter = dic as IDictionary<string, object>;
                    if (parameter.ContainsKey("error"))
                    {
                        IJavascriptCallback error = parameter["error"] as IJavascriptCallback;
                        if (error != null && !error.IsDisposed)
                        {
                            error.ExecuteAsync(ex.Message);
                        }
                    }
                }                
            }
        }

        void InitSockBlockItems(List<Weldalio.Core.Security> list_sec)
        {
            for (int mi = 0; mi < Weldalio.Sdk.BlockStockManager.current.MaxCount; ++mi)
            {
                var menu = new System.Windows.Controls.MenuItem();
                StockBlockMenu.Items.Add(menu);
                // Each handler closes over list_sec, so a click adds the securities from the call
                // that built this menu.
                menu.Click += (sender, e) =>
                {
                    var subItem = (sender as System.Windows.Controls.MenuItem).Tag as Weldalio.Sdk.BlockStockSubItem;
                    Weldalio.Sdk.BlockStockManager.current.AddSecurityToBlock(subItem.id, list_sec);
                    Weldalio.Sdk.BlockStockManager.current.NotifyUpdate();
                    // Records the add-to-block action for the page with fixed arguments after the
                    // block has been updated.
                    Weldalio.Sdk.BratenorControl.SendActionInPage(24865, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "加入板块股", "右键");
                };
            }

            var separator = new System.Windows.Controls.Separator { Height = 1, Margin = new System.Windows.Thickness(0, 2, 0, 2 ) };
            UI.Controls.SeparatorExtension.SetBackgroundKey(separator, UI.BrushKeys.L2);
            StockBlockMenu.Items.Add(separator);

            var createNewBlock = new System.Windows.Controls.MenuItem();
            Sdk.UiTextExtension.SetHeaderText(createNewBlock, "SecurityGrid.CreatNewBlock");
            createNewBlock.Click += (sender, e) =>
            {
                // When the block count has reached MaxCount, a tip window appears instead of the
                // create dialog.
                if (Weldalio.Sdk.BlockStockManager.current.GetBlockList().Count >= Sdk.BlockStockManager.current.MaxCount)
                {
                    CefWindowHelper.ShowMaxBlockTip(UI.Controls.WeldalioWindow.GetParentWindow(this.m_CefWinformBrowser));
                }
                else
                {

                    Weldalio.Core.Block block = CefWindowHelper.ShowCreateNewBlockWindow(UI.Controls.WeldalioWindow.GetParentWindow(this.m_CefWinformBrowser));

                    // Only a block not flagged IsBad is added and receives securities.
                    if (!block.IsBad)
                    {
                        // The block is added before securities are assigned, so its id exists when
                        // AddSecurityToBlock uses it.
                        Weldalio.Sdk.BlockStockManager.current.AddBlock(block.name, block.id);

                        var selects = list_sec;
                        if (selects.Count > 0)
                        {
                            Weldalio.Sdk.BlockStockManager.current.AddSecurityToBlock(block.id, selects);
                            Weldalio.Sdk.BlockStockManager.current.NotifyUpdate();
                        }

                        Weldalio.Sdk.BratenorControl.SendActionInPage(24845, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "新建板块", "右键");
                    }
                }
            };
            StockBlockMenu.Items.Add(createNewBlock);
        }

        /// <summary>
        /// Forwards unchanged, so both entry points share the same registration rules.
        /// </summary>
        public void registerEventExNotify(dynamic dic = null)
        {
            registerEventNotify(dic);
        }
        public void registerEventNotify(dynamic dic = null)
        {
            try
            {
                // Registration happens only when the page supplies a live success callback. That
                // callback is stored for later use, not invoked here.
                IJavascriptCallback success = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (success != null && !success.IsDisposed)
                {
                    long type = cefWebCenter.instance.getProperty<long>(dic, "type");
                    // Type 26 is stored under a key not tied to this browser, so eventExNotify
                    // from any browser instance finds it. Every other type is keyed per browser by
                    // its user_data.
                    if (type == 26L)
                    {
                        cefWebCenter.instance.RegisterCefCallback("RegisterEventExNotify_" + type.ToString(), success);
                    }
                    else
                    {
                        string key = this.m_CefWinformBrowser.user_data as string;
                        cefWebCenter.instance.RegisterCefCallback(key + "_" + type.ToString(), success);
                    }
                }
            }
            catch (Exception ex)
            {
                IJavascriptCallback error = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (error != null && !error.IsDisposed)
                {
                    error.ExecuteAsync(ex.Message);
                }
            }
        }
        public void unRegisterEventExNotify(dynamic dic = null)
        {
            try
            {
                string key = this.m_CefWinformBrowser.user_data as string;
                // A missing or empty user_data ends the call early, even for type 26, whose key
                // does not use it.
                if (key == null || key == "")
                {
                    return;
                }
                IJavascriptCallback success = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                // Removal proceeds only when a live success callback is passed, and that callback
                // is not invoked.
                if (success != null && !success.IsDisposed)
                {
                    // The type is read from the "cefparams" property here, while registration
                    // reads it from "type".
                    long type = cefWebCenter.instance.getProperty<long>(dic, "cefparams");
                    //获取浏览器回调的key 不能取浏览器的  公用
                    if (type == 26L)
                    {
                        cefWebCenter.instance.UnRegisterCefCallback("RegisterEventExNotify_" + type.ToString());
                    }
                    else
                    {
                        cefWebCenter.instance.UnRegisterCefCallback(key + "_" + type.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and are not reported back to the page.
                Weldalio.Util.LogHelper.Quote.LogError("Util_cef_dispatch unRegisterEventExNotify error:" + ex.ToString());
            }
        }

        /// <summary>
        /// As async void, this cannot be awaited by the caller. Exceptions around the awaited call
        /// are caught by the try block inside.
        /// </summary>
        public async void eventExNotify(dynamic dic = null)
        {
            try
            {
                string key = this.m_CefWinformBrowser.user_data as string;
                long type = cefWebCenter.instance.getProperty<long>(dic, "type");
                // Only type 26 is dispatched here, and any other type is ignored.
                if (type == 26L)
                {
                    IJavascriptCallback success = null;
                    // TryGetValue leaves success null when nothing is registered, so the call is
                    // then skipped.
                    cefWebCenter.instance.EventCallbackRegistors.TryGetValue("RegisterEventExNotify_" + type.ToString(), out success);
                    if (success != null && !success.IsDisposed)
                    {
                        // The registered callback receives true as its only argument.
                        await success.ExecuteAsync(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than passed to any page callback.
                Weldalio.Util.LogHelper.Quote.LogError("Util_cef_dispatch eventExNotify error:" + ex.ToString());
            }
        }
    }
}
