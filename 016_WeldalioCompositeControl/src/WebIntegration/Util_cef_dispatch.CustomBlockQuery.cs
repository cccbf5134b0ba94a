/*
 * Bridges a call from a CEF-hosted page to the IBlockStockFun service: a process id and a string
 * are read from the "cefparams" array, and the result goes back as true or false to the "success"
 * callback, or as an exception message to "error".
 */
using System;
using System.Collections.Generic;
using CefSharp;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using System.Dynamic;

namespace Weldalio.CompositeControl.WebIntegration
{ 
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 设置自定义板块
        /// </summary>
        public async void setCustomBlockQuery(dynamic dic = null)
        {
            try
            {
                List<dynamic> cefparams = cefWebCenter.instance.GetArrayProperty(dic, "cefparams");
                // Fewer than two entries, or a first entry that cannot convert to int (such as
                // "abc"), throws and reaches the outer catch, which calls "error".
                int processid =(int)Convert.ChangeType(cefparams[0], typeof(int));
                string custo = Convert.ChangeType(cefparams[1], typeof(string)).ToString();
                IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");

                var err = 0;
                try
                {
                    // With no live success callback, the service is not called at all.
                    if (callback != null && !callback.IsDisposed)
                    {
                        var service = AppService.GetService<IBlockStockFun>();
                        service.UpdateIwencaiBlockXn(processid, custo);
                        await callback.ExecuteAsync(true);

                    }
                }
                catch (Exception)
                {
                    // A failure in the service call or in sending true is reported as false below.
                    err = 1;
                }
                if (err == 1)
                {
                    if (callback != null) { await callback.ExecuteAsync(false); }
                }
            }
            catch (Exception ex)
            {
                IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                if (callback != null && !callback.IsDisposed)
                {
                    await callback.ExecuteAsync(ex.Message);
                }
            }
        }
    }
}
