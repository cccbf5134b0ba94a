/*
 * Exposes block-management calls to pages hosted in CefSharp. Each method reads its arguments from
 * the dynamic dic object: a cefparams array plus success and error JavaScript callbacks. It then
 * acts on the shared BlockStockManager.current instance and answers through those callbacks. The
 * two addCustomBlock overloads create a named block that stores a query string: one replies to a
 * page through callbacks, the other returns the new id, or 0, to a direct caller. The stock-adding
 * methods move their work onto the WPF dispatcher thread, and the custom variant first resolves
 * codes to securities with an asynchronous fuzzy lookup.
 */
using CefSharp;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;


namespace Weldalio.Sdk.WebIntegration
{
    partial class Util_cef_dispatch : base_cef_dispatch
    {
        #region iwencai
        /// <summary>
        /// 添加板块回调
        /// </summary>
        /// <param name="dic"></param>
        public async void addCustomBlock(dynamic dic = null)
        {
            // Both callbacks are read before the try block so the catch handler can still report
            // exceptions thrown while cefparams is being parsed.
            IJavascriptCallback error = cefWebCenter.instance.getCallbackProperty(dic, "error");
            IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
            try
            {
                List<object> cefparams = cefWebCenter.instance.getArrayProperty(dic, "cefparams");
                // Needs a name at index 0 and a query at index 1; with fewer entries the error
                // callback gets an argument message and nothing is created.
                if (cefparams.Count < 2)
                {
                    if (error != null && !error.IsDisposed) await error.ExecuteAsync("cefparams ARGUMENTS ERROR");
                    return;
                }
                string blockName = cefparams[0].ToString();
                // Any result other than HEVOW_NONE_ID counts as an existing block. That case goes
                // to the success callback with a text message, not to error, and no block is
                // created.
                if (BlockStockManager.current.IsBlockExsis(blockName) != ((int)SpecialBlockId.HEVOW_NONE_ID))
                {
                    if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync("[" + blockName + "]板块已存在");
                }
                else
                {
                    // 查询板块数.大于 99提示不能新增
                    if (BlockStockManager.current.GetAllBlockListCount() >= 100)
                    {
                        if (error != null && !error.IsDisposed) await error.ExecuteAsync("超出最大板块数量");
                        return;
                    }
                    // Asks for a fresh BT_SELF block; a bad result is reported with the same
                    // over-limit message as the count check.
                    var blk = BlockStockManager.current.GetNewBlock((int)EnBlockType.BT_SELF);
                    if (!blk.IsBad)
                    {
                        // cefparams[1] becomes the block's stored query. Success then receives the
                        // numeric id instead of a message, so a page can tell "created" from
                        // "already exists" by the value's type.
                        BlockStockManager.current.AddIwencaiBlock(blockName, blk.id, cefparams[1].ToString());
                        if (callback != null && !callback.IsDisposed) await callback.ExecuteAsync(blk.id);
                    }
                    else
                    {
                        if (error != null && !error.IsDisposed) await error.ExecuteAsync("超出最大板块数量");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, for example a missing cefparams or a null entry, reach the error
                // callback as their message text.
                if (error != null && !error.IsDisposed) error.ExecuteAsync(e.Message);
            }
        }
        /// <summary>
        /// 小清新用来修改板块名字
        /// </summary>
        /// <param name="dic"></param>
        public void renameCustomBlock(dynamic dic = null)
        {
            IJavascriptCallback error = cefWebCenter.instance.getCallbackProperty(dic, "error");
            try
            {
                List<object> cefparams = cefWebCenter.instance.getArrayProperty(dic, "cefparams");
                // Convert.ChangeType accepts the id as any convertible value, such as a double or
                // a numeric string. A short array or an unconvertible id throws and is caught
                // below.
                int blockId = (int)Convert.ChangeType(cefparams[0], typeof(int));
                string strName = Convert.ChangeType(cefparams[1], typeof(string)).ToString();
                // No success callback is read, so only failures are reported back to the page.
                BlockStockManager.current.UpdateNameToBlock(blockId, strName);
            }
            catch (Exception e)
            {
                if (error != null && !error.IsDisposed) error.ExecuteAsync(e.Message);
            }
        }
        /// <summary>
        /// 嵌入会用到
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="lpszConditon"></param>
        /// <returns></returns>
        public long addCustomBlock(string strName, string lpszConditon)
        {
            // Same 100-block limit as the callback overload. Every failure returns 0, so callers
            // must treat 0 as "not created".
            if (BlockStockManager.current.GetAllBlockListCount() >= 100)
            {
                return 0;
            }
            else
            {
                // Starts as the bad sentinel, so a loop that finds no candidate leaves IsBad true
                // and the method returns 0.
                Block freeBlock = Weldalio.DataModel.Business.Blocks.bad;
                // Walks the manager types from BMT_BLOCKBOARD_IWENCAI_CUSTOM through
                // BMT_BLOCKSTRATEGY_CUSTOM inclusive. It takes the first default block that is a
                // self or strategy block and for which IsHasBlock returns false.
                for (int blkType = (int)ServiceDefine.BlockManagerType.BMT_BLOCKBOARD_IWENCAI_CUSTOM; blkType <= (int)ServiceDefine.BlockManagerType.BMT_BLOCKSTRATEGY_CUSTOM; blkType++)
                {
                    Block blk = BlockStockManager.current.GetDefaultBlock(blkType);
                    if (blk.IsSelfBlockOrStrategyBlock() && (!IsHasBlock(blk)))
                    {
                        freeBlock = blk;
                        break;
                    }
                }
                if (!freeBlock.IsBad)
                {
                    // The block is named strName and keeps the condition as its query.
                    BlockStockManager.current.AddIwencaiBlock(strName, freeBlock.id, lpszConditon);
                    return freeBlock.id;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 根据查询获取板块Id
        /// </summary>
        /// <param name="dic"></param>
        public void getCustomBlockIDByQuery(dynamic dic = null)
        {
            try
            {
                string lpszQuery = string.Empty;
                IJavascriptCallback success = null;
                // Accepts either a bare query string or a dictionary holding lpszQuery and
                // success. With a bare string there is no callback, so the lookup result goes
                // nowhere.
                if (dic is string)
                {
                    lpszQuery = dic as string;
                }
                else if (dic is IDictionary<string, object>)
                {
                    IDictionary<string, object> values = dic as IDictionary<string, object>;

                    if (values.ContainsKey("lpszQuery"))
                    {
                        lpszQuery = values["lpszQuery"].ToString();
                    }
                    if (values.ContainsKey("success"))
                    {
                        success = values["success"] as IJavascriptCallback;
                    }
                }
                if (!string.IsNullOrEmpty(lpszQuery))
                {
                    // Looks up the query text with IsBlockExsis, the same call addCustomBlock uses
                    // to test block names.
                    int id = BlockStockManager.current.IsBlockExsis(lpszQuery);
                    // Nothing is sent when no block matches, so a page waiting on success gets no
                    // reply in that case.
                    if (id != ((int)SpecialBlockId.HEVOW_NONE_ID) && success != null && !success.IsDisposed)
                    {
                        success.ExecuteAsync(id);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors go through cefWebCenter.CallError with the original dic, since no error
                // callback is read here.
                cefWebCenter.CallError(dic, e.Message);
            }
        }

        /// <summary>
        /// 添加股票到板块
        /// </summary>
        /// <param name="dic"></param>
        public void addStockToCustomBlock(dynamic dic = null)
        {
            // Invoke holds the calling thread until the lambda has run on the UI thread. The
            // lambda returns when addStockToCustomBlockUi reaches its first pending await, not
            // when the stocks are added.
            Application.Current.Dispatcher.Invoke(() => {
                addStockToCustomBlockUi(dic);
            });
        }
        private async Task addStockToCustomBlockUi(dynamic dic = null)
        {
            try
            {
                List<Security> securities = new List<Security>();
                int blockId = -1;
                IJavascriptCallback callback = null;
                if (dic is IDictionary<string, object>)
                {
                    IDictionary<string, object> values = dic as IDictionary<string, object>;

                    if (values.ContainsKey("success"))
                    {
                        callback = values["success"] as IJavascriptCallback;
                    }
                    List<object> cefparams = cefWebCenter.instance.getArrayProperty(dic, "cefparams");
                    if (cefparams.Count >= 2)
                    {
                        // This is an unboxing cast, so the id must arrive boxed as an int; a boxed
                        // double throws and ends in CallError.
                        blockId = (int)cefparams[0];
                        // cefparams[1] must be a list. Each entry is turned into a string, and all
                        // of them are resolved in one RequestFuzzySecurityV2 request.
                        IEnumerable<string> codes = (cefparams[1] as List<object>).Select(l => l.ToString());
                        SearchLikeSecurityReplyData data = new SearchLikeSecurityReplyData(
                            await NewProtocol.DataCenter.RequestFuzzySecurityV2(codes)
                        );
                        securities = data.securities;
                    }

                }
                // blockId stays -1 and the list stays empty unless the dictionary branch parsed
                // both params, so malformed input does nothing.
                if (blockId > -1 && securities.Count > 0)
                {
                    BlockStockManager.current.AddSecurityToBlock(blockId, securities);
                    // NotifyUpdate runs only after the securities are stored, and then the success
                    // callback receives true.
                    BlockStockManager.current.NotifyUpdate();
                    if (callback != null && !callback.IsDisposed)
                    {
                        callback.ExecuteAsync(true);
                    }
                }
            }
            catch (Exception e)
            {
                cefWebCenter.CallError(dic, e.Message);
            }
        }
        #endregion

        /// <summary>
        /// 添加股票到板块
        /// </summary>
        /// <param name="dic"></param>
        public void addStockToBlock(dynamic dic = null)
        {
            // Uses the Action<object> overload of Invoke to hand dic to addStockToBlockDoneUi on
            // the UI thread, blocking until it returns.
            Application.Current.Dispatcher.Invoke(new Action<object>(addStockToBlockDoneUi), dic);
        }
    }
}
