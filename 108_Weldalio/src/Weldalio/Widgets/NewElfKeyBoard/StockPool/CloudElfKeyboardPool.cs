/*
 * Answers keyboard-elf queries by asking the data center for matching securities and wrapping the
 * reply as code list items. QueryKey times the round trip with the shared benchmark stopwatch. It
 * records a timeout trace when the call is slow or the response reports a timeout. InitPool has
 * nothing to prepare here.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    public class CloudElfKeyboardPool : StockPoolAbstraction
    {
        public CloudElfKeyboardPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }

        public override void InitPool()
        {
        }

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            try
            {
                Logger.Info("query_elf_cloud start");
                #region
                // Elapsed milliseconds from the shared stopwatch; the difference after the await
                // is the request latency, e.g. 1200 before and 1750 after gives 550, which counts
                // as slow.
                var BeforeSendDateTime = BenchMarkManager.Current.stopwatch.ElapsedMilliseconds;
                var response = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(key), "");
                if (BenchMarkManager.Current.stopwatch.ElapsedMilliseconds - BeforeSendDateTime >= 500)
                {
                    Logger.Info("请求延迟超过500ms querykey:" + key);
                    TraceIDControl.Instance.AddTraceID("KeyBoard", (int)ErrorEnums.elf_cloud_skey_out_time, "键盘精灵超时", "1011", TraceIDControl.Instance.GetV2Ip());
                }
                else
                {
                    // This check runs only when latency is under 500 ms, so a slow response that
                    // also timed out records one trace, not two.
                    if (response.IsBad && response.IsTimeOutResponse)
                    {
                        TraceIDControl.Instance.AddTraceID("KeyBoard", (int)ErrorEnums.elf_cloud_skey_out_time, "键盘精灵超时", "1011", TraceIDControl.Instance.GetV2Ip());                        
                    }                    
                }
                #endregion
                var ret = new CodeListReplyData(response);
                PoolResultCache.AddRange(ret.data);
                Logger.Info("query_elf_cloud end");
                return PoolResultCache;
            }
            catch
            {
                // Any exception, whether from the request or from building the reply, returns the
                // result object with whatever was added so far, normally nothing.
                return PoolResultCache;
            }
        }
    }
}
