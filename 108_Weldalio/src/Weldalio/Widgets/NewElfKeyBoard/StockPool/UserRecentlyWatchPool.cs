/*
 * Keeps the user's recently viewed securities and serves them as keyboard-elf results.
 * OnItemCheckedHandler records each checked item in the shared user configuration history. It
 * updates an existing entry or adds a new one within a 200-entry cap. QueryKey reads that history
 * newest first: an empty key lists everything, optionally followed by recommended hot blocks,
 * while other keys need an exact match.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.Managers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    public class UserRecentlyWatchPool : StockPoolAbstraction
    {
        public UserRecentlyWatchPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {            
        }

        /// <summary>
        /// Holds the history list; InitPool takes the shared list itself, and each QueryKey
        /// replaces it with a sorted copy.
        /// </summary>
        private List<Sdk.DataModel> UserHistory = null;
        /// <summary>
        /// Upper bound on stored history entries, enforced only when a new security is added.
        /// </summary>
        private static readonly int MaxCountLimmit = 200;
 
        public override void InitPool()
        {
            UserHistory = XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory;
        }

        public static void OnItemCheckedHandler(CodeListItem codeListItem)
        {
            var dataModel = new Sdk.DataModel()
            {
                Name = codeListItem.name,
                Code = codeListItem.code,
                Market = codeListItem.market_str,
                SearchTime = DateTime.Now,
                PYSimple = PingYinHelpers.GetFirstSpell(codeListItem.name),
                PYWhole = PingYinHelpers.ConvertToAllSpell(codeListItem.name),
                DisplayCode=codeListItem.code_display
            };
            // A history entry is identified by code plus market, so checking the same security
            // again updates its entry rather than duplicating it.
            Sdk.DataModel model = XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory?.FirstOrDefault((it) => it.Code == dataModel.Code && it.Market == dataModel.Market);
            if (model == null)
            {
                // Below the cap new entries go at the end; at the cap the oldest entry is dropped
                // and the new one goes first, so list order is not by time. Queries sort by
                // SearchTime instead.
                if (XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory.Count < MaxCountLimmit)
                {
                    XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory.Add(dataModel);
                }
                else
                {
                    var oldest = XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory.OrderBy((it) => it.SearchTime).First();
                    XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory.Remove(oldest);
                    XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory.Insert(0, dataModel);
                }
            }
            else
            {               
                // Refreshes the matched entry in place. Market is left as is because it already
                // matched, and the newer SearchTime makes the entry sort first in queries.
                model.SearchTime = dataModel.SearchTime;
                model.DisplayCode = dataModel.DisplayCode;
                model.Name = dataModel.Name;
                model.Code = dataModel.Code;
                model.PYSimple = dataModel.PYSimple;
                model.PYWhole = dataModel.PYWhole;
            }
        }

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            // Sorts newest first: entries checked at times 1 and 2 come out as 2, then 1.
            UserHistory = XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory.OrderByDescending((it) => it.SearchTime).ToList();
            if (key == "")
            {                
                foreach (var it in UserHistory)
                {
                    PoolResultCache.Add(new CodeListItem(it?.Market, it?.Code, it?.Name, it?.Code)
                    { 
                        UpdateTime=it.SearchTime,
                        code_display = it.DisplayCode
                    });
                }

                // Hot blocks follow the history only when the GJK_RECOMMEND_BLOCK special config
                // is on.
                if (Helpers.GetSpecialConfig(Functions.GJK_RECOMMEND_BLOCK))
                {
                    // 大V推荐板块
                    PoolResultCache.AddRange(await GetHotBlcokCodelIstItems());
                }
            }
            else
            {               
                foreach (var it in UserHistory)
                {
                    // Uses whole-value equality, not substring: key PA matches an entry whose
                    // PYSimple is exactly PA but not one whose PYSimple is PAYH.
                    if (it.Name.Equals(key) || it.Code.Equals(key) || it.PYSimple.Equals(key) || it.PYWhole.Equals(key))
                    {
                        PoolResultCache.Add(new CodeListItem(it?.Market, it?.Code, it?.Name, it?.Code)
                        {                            
                            UpdateTime=it.SearchTime
                        });
                    }
                }
            }
            return PoolResultCache;
        }

        /// <summary>
        /// Hot block results are kept between calls, so names are requested again only when needed.
        /// </summary>
        ResponseDataModel<CodeListItem> resultcache;
        public async Task<ResponseDataModel<CodeListItem>> GetHotBlcokCodelIstItems()
        {
            var listsecurities = SelfStockRecommendMng.Instance.GetSecurities();
            // On the first call, or when the cached result is empty, names are requested for all
            // recommended securities under the hotblock tag.
            if (resultcache == null || resultcache?.Count <= 0)
            {
                resultcache = await RequestName(listsecurities, "hotblock");
            }
            else
            {
                bool re = true;
                
                var lisCodes = resultcache.Select(it => it.code).ToList();
                // re stays true only if every recommended code is already cached. A cache of A,B
                // with a list of A,B,C turns it false and forces a new request, while cached codes
                // absent from the list do not.
                listsecurities.ForEach(it => re = re && lisCodes.Contains(it.Code.ToString()));
                if (re == false)
                {
                    resultcache = await RequestName(listsecurities, "hotblock");
                }
            }
            return resultcache;
        }
    }
}
