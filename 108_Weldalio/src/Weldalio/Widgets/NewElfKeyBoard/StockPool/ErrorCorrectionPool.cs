/*
 * Turns a search key into corrected candidates. A remote search service returns suggested strings,
 * and each suggestion is looked up in the data center. The securities found are appended to the
 * result.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    public class ErrorCorrectionPool : StockPoolAbstraction
    {
        public ErrorCorrectionPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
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
            // The HTTP request below sits outside the try block, so a failure there reaches the
            // caller rather than producing an empty result.
            var strdata = string.Empty;
            // The key is escaped before it is placed in the query string.
            strdata = await Globals.HttpGetStringAsync($"http://ai.search.example/transfer/index/index?app=18&q={Uri.EscapeDataString(key)}&source=2");            
            try
            {
                if (string.IsNullOrEmpty(strdata))
                {
                    return PoolResultCache;
                }
                var recommedlist = System.Text.Json.JsonSerializer.Deserialize<CodeJson>(strdata);
                foreach (var rec in recommedlist.data)
                {
                    // Suggestions are upper-cased and queried one after another, so results keep
                    // suggestion order and total time grows with the number of suggestions.
                    var db_response = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(rec.ToUpper(), "");
                    var ret = new CodeListReplyData(db_response);
                    foreach (var item in ret.data)
                    {
                        PoolResultCache.Add(item);
                    }
                }                
                return PoolResultCache;
            }
            catch (Exception ex)
            {
                // A parse or lookup failure returns whatever items were gathered before it.
                return PoolResultCache;
            }
        }
    }
}
