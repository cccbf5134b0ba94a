/*
 * Finds securities related to a given security or text through the shared undirected graph and
 * resolves them into named code list items. Both QueryKey overloads route into one private Query,
 * which picks the graph lookup by the argument's runtime type. InitPool initializes the graph
 * singleton.
 */
using Weldalio.Core;
using UndirectedGraph = Weldalio.Core.NewUndirectedGraph;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    public class RelatedStockPool : StockPoolAbstraction
    {
        public RelatedStockPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }

        public override void InitPool()
        {
            Logger.Info("开始初始化 UndirectedGraph");            
            UndirectedGraph.Instance.Init();
        }

        private async Task<ResponseDataModel<CodeListItem>> Query(object query_key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            try
            {
                IEnumerable<Core.Security> responsedata = null;
                // A Security argument uses the graph's security lookup and a string uses the text
                // lookup; each cast yields null for the other type.
                var security = query_key as Core.Security;
                if (security != null)
                {
                    responsedata = UndirectedGraph.Instance.Query(security);                    
                }
                var str = query_key as string;
                if (str != null)
                {
                    responsedata = UndirectedGraph.Instance.Query(str);                    
                }
                // When the argument is neither type, responsedata is still null here and Count
                // throws; the catch then returns the empty result.
                if (responsedata.Count() <= 0)
                {                   
                    return PoolResultCache;
                }
                // 请求行情的关系板块数据
                PoolResultCache = await RequestName(responsedata.ToList());                
                // RequestName returns a new result object, so the display type has to be assigned
                // again on it.
                PoolResultCache.DisPlayNames = this.PoolDisplayType;
                return PoolResultCache;
            }
            catch (Exception ex)
            {
                // Exceptions from the graph lookup or from name resolution yield the empty result
                // built at the start.
                return PoolResultCache;
            }
        }

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string query_key)
        {
            return await Query(query_key);           
        }
        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(Core.Security query_key)
        {
            return await Query(query_key);
        }
    }
}
