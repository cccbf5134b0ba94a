/*
 * Static helpers that each return a list of Security objects from a different source: sorted
 * collections per block, related securities of one security, a v3 stat selection for two
 * particular blocks, or an HTTP stock-picking query. The DataCenter replies are wrapped in
 * RealtimeReplyData or RealtimeReplyDataV3, and the keys of their data dictionary are taken as the
 * result. The v3 and HTTP paths return an empty list when the block does not match or the reply
 * cannot be read.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;

namespace Weldalio.NanoApps.LegacyPages
{
    class SecuritiesRequestMethod
    {
        /// <summary>
        /// 普通的
        /// </summary>
        /// <param name="blocks"></param>
        /// <returns></returns>
        public static async Task<List<Security>> NormalMethod(Block[] blocks)
        {
            var result = new List<Security>();
            // Blocks are requested one after another; a security found in several blocks is added
            // once per block, and an empty array gives an empty list.
            foreach (var Block in blocks)
            {
                // Every block uses the same sort, by rise percentage descending.
                var sa = new SortArgs(0, 0, SortOrder.desc, QuoteFields.rise_percentage, ExcludeOption.none, null, ExcludeBlockIds.no);
                var new_data = new RealtimeReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(Block.id, sa)).data;
                result.AddRange(new_data.Keys);
            }
            return result;
        }

        /// <summary>
        /// 获取相关
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<List<Security>> IndexMethod(Security security)
        {
            return new RealtimeReplyData(await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(security, 0, 0, QuoteFields.rise_percentage, SortOrder.desc)).data.Keys.ToList();
        }

        /// <summary>
        /// 3.0的获取方法
        /// </summary>
        public static async Task<List<Security>> V3MethodAsync(Block block)
        {
            List<string> names = new()
            {
                "33()", "17()", "22()"
            };

            // Only these two blocks are matched; any other block returns an empty list without
            // sending a request.
            if (block == Blocks.MarketView_ZTGG)
                return new RealtimeReplyDataV3(await NewProtocol.DataCenter.RequestStatSelectRealtimeV3(names, "1073876040")).data.Keys.ToList();

            if (block == Blocks.MarketView_ZBGG)
                return new RealtimeReplyDataV3(await NewProtocol.DataCenter.RequestStatSelectRealtimeV3(names, "1073876042")).data.Keys.ToList();

            return new List<Security>();
        }

        /// <summary>
        /// 通过网络选股服务进行行情请求
        /// </summary>
        /// <param name="Query"></param>
        /// <returns></returns>
        public static async Task<List<Security>> HttpRequestAsync(string Query)
        {
            // The request is awaited outside the try, so a failed fetch is not handled by the
            // catch below.
            var reply = await Globals.HttpGetStringAsync($@"http://zx.10jqka.com.cn/i/index/index/app/19/?num=600&query={Query}&stock_suffix=number", false);
            var new_data = new List<Security>();
            try
            {
                using JsonDocument json = JsonDocument.Parse(reply);
                var root = json.RootElement;
                var result_data = root.GetProperty("result");
                var code = root.GetProperty("errorcode");
                // The error code is compared as text, so both a numeric 0 and a string "0" pass.
                if (code.ToString() == "0")
                {
                    var data = result_data.GetProperty("data");
                    foreach (var item in data.EnumerateObject())
                    {
                        // For a value with at least one dot, the first part becomes the code and
                        // the second part is parsed as the old market id; values without a dot are
                        // skipped.
                        var combine = item.Value.ToString().Split('.');
                        if (combine.Length >= 2)
                            new_data.Add(new Security(Market.ParseFromOldID(combine[1]).ToString(), combine[0]));
                    }
                }
                return new_data;
            }
            catch
            {
                return new_data;
            }
        }
    }
}
