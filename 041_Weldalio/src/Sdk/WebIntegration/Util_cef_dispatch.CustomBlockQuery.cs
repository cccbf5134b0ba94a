/*
 * Takes an id and a text from a browser script call, passes them to BlockStockManager to update a
 * block, and answers the script's success callback with true or false.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        public async void setCustomBlockQuery(dynamic dic = null) {
            try
            {
                // Index 0 must hold the id and index 1 the text; a short array or an id that won't
                // convert throws into the outer catch, which reports through CallError.
                List<object> data = cefWebCenter.instance.getArrayProperty(dic, "cefparams");

                var id = (int)Convert.ChangeType(data[0], typeof(int));
                var content = Convert.ChangeType(data[1], typeof(string)).ToString();

                //获取回调
                IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dic, "success");
                try
                {
                    // The update runs only while the callback is live, so a missing or disposed
                    // callback skips it without any reply.
                    if (callback != null && !callback.IsDisposed)
                    {
                        //更新
                        BlockStockManager.current.UpdateIwencaiBlockXn(id, content);
                        //成功回调
                        await callback.ExecuteAsync(true);
                    }
                }
                catch (Exception) {
                    //失败回调
                    await callback.ExecuteAsync(false);
                }
            }
            catch (Exception e) {
                //调用方没有传参
                cefWebCenter.CallError(dic, e.Message);
            }
        }
    }
}
