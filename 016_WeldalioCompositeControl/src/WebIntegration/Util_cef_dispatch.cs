/*
 * Exposes methods that script in the embedded Chromium page calls to read the user's custom blocks
 * and a product string. Each method takes a dynamic argument that holds "success" and "error"
 * JavaScript callbacks, builds a string, and passes it to success. If anything throws, the method
 * passes the exception message to error instead. A callback that is null or already disposed is
 * skipped silently, so the page gets no reply. The class also holds a handler that hides a window
 * instead of closing it, and lookup tables keyed by market.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Util;
using CefSharp;
using CefSharp.Wpf;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Row shape that getCustomBlockList serializes to JSON for the page, one per block.
        /// </summary>
        private class CustomBlock
        {
            public int id { get; set; }
            /// <summary>
            /// 1 when the block has a non-empty xn value, otherwise 0.
            /// </summary>
            public int isSelect { get; set; }
            public string name { get; set; }
            public int num { get; set; }
            public string query { get; set; }
        }

        private WeldalioWindow _weldalioWindow;
        #region 板块库操作 teach 板块版本管理 开始
        /// <summary>
        /// Disposes the browser and sets _cefBrowser to null on every close, so showing the window
        /// again needs a new browser assigned.
        /// </summary>
        private void WeldalioWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_cefBrowser != null)
            {
                _cefBrowser.CefDisposed();
                _cefBrowser = null;
            }
            _weldalioWindow.Hide();
            // Cancelling keeps the window object alive; a WPF window that has really closed cannot
            // be shown again.
            e.Cancel = true;
        }
        private CefWPFBrowser _cefBrowser;
        /// <summary>
        /// 获取自选版块到记录页面
        /// </summary>
        public async void getCustomBlockList(dynamic dic = null)
        {
            try
            {
                // The try also covers the success call, so a failure while running it still
                // triggers the error callback.
                IJavascriptCallback fun = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (fun != null && !fun.IsDisposed)
                {
                    // 获取板块名称和管理类型
                    var blockList = AppService.GetService<IBlockStockFun>().Getblocklist();
                    // Select is lazy, so this mapping runs inside Serialize and its exceptions
                    // still reach the catch. For example, a block with an empty xn and 3
                    // securities gives isSelect 0, num 3 and query "".
                    IEnumerable<CustomBlock> CustomBlockList = blockList.Select(it => new CustomBlock
                    {
                        id = it.id,
                        isSelect = string.IsNullOrEmpty(it.xn) ? 0 : 1,
                        name = it.name,
                        num = it.securities.Count,
                        query = it.xn,
                    });
                    string s = JsonParser.Instanse.Serialize(CustomBlockList);
                    await fun.ExecuteAsync(s);
                }
            }
            catch (Exception e)
            {
                IJavascriptCallback fun = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (fun != null && !fun.IsDisposed)
                {
                    await fun.ExecuteAsync(e.Message);
                }
            }
        }
        /// <summary>
        /// 获取当前产品
        /// </summary>
        /// <param name="dic"></param>
        public async void getHxProduct(dynamic dic = null)
        {
            try
            {
                IJavascriptCallback fun = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (fun != null && !fun.IsDisposed)
                {
                    // Returns a fixed literal and reads no application state.
                    await fun.ExecuteAsync("qht_pc");
                }
            }
            catch (Exception e)
            {
                IJavascriptCallback fun = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (fun != null && !fun.IsDisposed)
                {
                    await fun.ExecuteAsync(e.Message);
                }
            }
        }

        public async void getCustomBlockQuery(dynamic dic = null) {
            try {
                // The block index comes from the "cefparams" property, and GetBlockXn's string is
                // passed on unchanged.
                int index = cefWebCenter.instance.getProperty<int>(dic, "cefparams");
                IJavascriptCallback fun = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                if (fun != null && !fun.IsDisposed) {
                    var xnStr = AppService.GetService<IBlockStockFun>().GetBlockXn(index);
                    await fun.ExecuteAsync(xnStr);
                }
            } catch (Exception e) {
                IJavascriptCallback fun = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (fun != null && !fun.IsDisposed) {
                    await fun.ExecuteAsync(e.Message);
                }
            }
        }
        #endregion

        private class CodeListItemWrapper
        {
            public CodeListItem Item { get; set; }
            public Market Market { get; set; }
        }

        /// <summary>
        /// Maps markets to a short prefix: six Shanghai markets to "SH", five Shenzhen markets to
        /// "SZ", and JalsavanIndex to "RF". Indexing with any other market throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Market, string> JianXie = new Dictionary<Market, string>
        {
            {Markets.ShanghaiStockA , "SH"},
            {Markets.ShanghaiStockB , "SH"},
            {Markets.ShanghaiFund , "SH"},
            {Markets.ShanghaiRisk , "SH"},
            {Markets.ShanghaiIndex , "SH"},
            {Markets.ShanghaiBond , "SH"},
            {Markets.ShenzhenStockA , "SZ"},
            {Markets.ShenzhenStockB , "SZ"},
            {Markets.ShenzhenIndex , "SZ"},
            {Markets.ShenzhenFund , "SZ"},
            {Markets.ShenzhenBond , "SZ"},
            {Markets.JalsavanIndex , "RF"}
        };
        /// <summary>
        /// Each entry wraps an existing predicate and returns one that also accepts items whose
        /// market is in that key's category. Chaining entries ORs the categories. For example,
        /// starting from it =&gt; false and applying "1" then "3" accepts items in Shanghai or
        /// Shenzhen A-share markets or in bond markets. Only the keys "0" to "4" exist.
        /// </summary>
        private Dictionary<string, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>> filterFuncs = new Dictionary<string, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>>()
        {
            {"0",func => it => func(it) || it.Market.CanSupportLeadIndex()},
            {"1",func => it => func(it) || it.Market.IsOneOfShanghaiShenzhenStockA()},
            {"2",func => it => func(it) || it.Market.IsOneOfStockB()},
            {"3",func => it => func(it) || it.Market.IsOneofBonds()},
            {"4" , func => it => func(it) || it.Market.IsOneOfFund()}
        };
        private ContextMenu StockBlockMenu;
        private string _requestSource;
        private string _version;
        private List<Security> list_block_se = new List<Security>();
        private readonly string _productName = "futures-pc";

        /// <summary>
        /// Passes the browser to the base dispatcher and adds no setup of its own.
        /// </summary>
        public Util_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser)
        {
        }
    }
}
