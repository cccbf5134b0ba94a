/*
 * Searches several sources of candidates with one typed key and gathers each source's hits. A
 * manager sorts the registered pools by ascending Priority and, for a query, starts every pool's
 * QueryKey at once and awaits them together. Each pool builds its own ResponseDataModel, a
 * set-backed collection tagged with the pool's display type; the pools here match by substring
 * against my-block names, time periods or a fixed short-key table. Extension helpers sort such
 * results, resolve "market:code" strings to securities with one batched lookup per market, and
 * merge or invert security maps. A pool's InitPool runs from the base constructor, before the
 * derived constructor body.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets.NewElfKeyBoard
{
    /// <summary>
    /// Holds the registered pools in priority order and fans a single key out to all of them.
    /// </summary>
    public  class NormalPoolManager : PoolManagerBase
    {
        /// <summary>
        /// 股池、新闻池
        /// </summary>
        public override ICollection<StockPoolAbstraction> StockPoolManager { get; set; }
        /// <summary>
        /// Copies the array and sorts it by ascending Priority, so a pool with a smaller value
        /// comes first. It then stores the pools cast with as, which turns an entry of any other
        /// type into null. List.Sort is not stable, so pools with equal Priority (the default is
        /// 50) can end up in any relative order.
        /// </summary>
        public override void RegistryPoolToManager(StockPoolBaseInterface[] stockPoolBaseInterfaces)
        {
            List<StockPoolBaseInterface> Pools = stockPoolBaseInterfaces.ToList();
            Pools.Sort(((x1, x2) => x1.Priority.CompareTo(x2.Priority)));

            StockPoolManager = (Pools.Select(it => it as StockPoolAbstraction).ToList());
        }

        /// <summary>
        ///  所有池子查询同一字符
        /// </summary>
        public async Task<IEnumerable<ResponseDataModel<CodeListItem>>> QueryKey(string key)
        {
            // Every pool's query is started before any is awaited, so they run concurrently.
            // Task.WhenAll then yields the results in pool order, which is the Priority order set
            // at registration, not the order in which the queries complete.
            List<Task<ResponseDataModel<CodeListItem>>> all_task = new List<Task<ResponseDataModel<CodeListItem>>>();
            foreach (var item in StockPoolManager)
            {
                all_task.Add(item?.QueryKey(key));
            }

            return await Task.WhenAll(all_task);


        }


    }
    /// <summary>
    /// Contract for a manager: RegistryPoolToManager fills StockPoolManager, which the query then
    /// walks.
    /// </summary>
    public abstract class PoolManagerBase
    {
        public abstract ICollection<StockPoolAbstraction> StockPoolManager { get; set; }

        public abstract void RegistryPoolToManager(StockPoolBaseInterface[] stockPoolBaseInterfaces);
    }

   


    /// <summary> 
    /// 我的板块池子
    /// </summary>
    public class DiyBlocksPool : StockPoolAbstraction
    {
        /// <summary>
        /// Replaced with a fresh map on every QueryKey call.
        /// </summary>
        Dictionary<NativeId, string> dict;
        public DiyBlocksPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }


        /// <summary>
        /// Pairs the display id built by InitDiyBlocks with the block's own id. No Equals or
        /// GetHashCode override is declared here, so each instance is a distinct dictionary key.
        /// </summary>
        public class NativeId
        {
            public string Blockid { get; set; }
            public string Nativeid { get; set; }
        }


        /// <summary>
        /// Nothing is preloaded; the block list is read again at query time.
        /// </summary>
        public override void InitPool()
        {
        }
        /// <summary>
        /// Flat record form of the same id, native id and name that InitDiyBlocks puts into its
        /// map.
        /// </summary>
        public class BlockInfo
        {
            public string BlockID { get; set; }
            public string NativeID { get; set; }
            public string BlockName { get; set; }
        }
        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            // Reads the block list again, so blocks added or renamed since the last search are
            // found.
            dict = InitDiyBlocks();
            try
            {
                foreach (var item in dict)
                {
                    // The block id and the name are uppercased while key is used as given; a
                    // pinyin match on the name also counts. Example: key "BK1" hits id "BK12".
                    if (item.Key.Blockid.ToUpper().IndexOf(key) >= 0 || item.Value.ToUpper().IndexOf(key) >= 0 || Sdk.Helpers.SearchBlockNameByPinyin(key, item.Value))
                    {
                        // The market is "SPECIAL", and the display id serves both as the code and
                        // as the last argument.
                        var CodeListItem = new CodeListItem("SPECIAL", item.Key.Blockid, item.Value, item.Key.Blockid);
                        PoolResultCache.Add(CodeListItem);
                    }
                }
            }
            catch (Exception)
            {
                // A failure during matching returns the hits collected so far instead of throwing.
                return PoolResultCache;
            }
            return PoolResultCache;
        }
        public static List<Sdk.BlockStockSubItem> GetDiyBlock()
        {
            return Sdk.BlockStockManager.current.GetBlockList();
        }
        /// <summary>
        /// Builds a map from NativeId to block name for every block in the current list, then
        /// reorders it by display id.
        /// </summary>
        public static Dictionary<NativeId, string> InitDiyBlocks()
        {
            Dictionary<NativeId, string> DiyBlocksDict = new Dictionary<NativeId, string>();
            List<Sdk.BlockStockSubItem> list = GetDiyBlock();
            for (int i = 0; i < list.Count; i++)
            {
                // The first eight blocks get ids "51" to "58", and later ones use "BK" plus the
                // native id. Example: index 0 gives "51", index 7 gives "58", and index 8 with id
                // 230 gives "BK230".
                var id = i <= 7 ? "5" + (i + 1).ToString() : "BK" + list[i].id.ToString();
                var nativeid = new NativeId()
                {
                    Blockid = id,
                    Nativeid = list[i].id.ToString()
                };
                var Blockname = list[i].name;
                DiyBlocksDict[nativeid] = Blockname;
            }
            // Ordering by the id string puts "51" to "58" before every "BK" id, since '5' sorts
            // before 'B'. Among BK ids the order is textual, so "BK10" precedes "BK9".
            DiyBlocksDict = DiyBlocksDict.OrderBy(q => q.Key.Blockid).ToDictionary(o => o.Key, p => p.Value); //对我的板块根据编号排序
            return DiyBlocksDict;
        }
        /// <summary>
        /// Uses the same id scheme as InitDiyBlocks but keeps the block list's own order with no
        /// sorting.
        /// </summary>
        public static List<BlockInfo> GetBlockInfos()
        {
            List<BlockInfo> BlockInfos = new List<BlockInfo>();
            List<Sdk.BlockStockSubItem> list = GetDiyBlock();
            for (int i = 0; i < list.Count; i++)
            {
                var id = i <= 7 ? "5" + (i + 1).ToString() : "BK" + list[i].id.ToString();
                var info = new BlockInfo()
                {
                    BlockID = id,
                    NativeID = list[i].id.ToString(),
                    BlockName = list[i].name
                };
                BlockInfos.Add(info);
            }
            return BlockInfos;
        }
    }

    /// <summary>
    /// 时间周期池子
    /// </summary>
    public class PeriodPool : StockPoolAbstraction
    {
        /// <summary>
        /// Loaded by InitPool and null until then.
        /// </summary>
        List<Period> periods;
        public PeriodPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }

        /// <summary>
        /// Runs from the base constructor; the null check keeps a later call from reloading the
        /// list.
        /// </summary>
        public override void InitPool()
        {
            if (periods == null)
            {
                periods = Sdk.Helpers.GetAllPeiods(true,false);
            }
        }

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            // A period can be added twice: once when its number key contains key and once when its
            // Key does. Each item's last argument is the field that matched.
            foreach (var item in periods)
            {
                if (item.NubmerKey.IndexOf(key) >= 0)
                {
                    var CodeListItem = new CodeListItem("SPECIAL", item.Key, item.name, item.NubmerKey);
                    PoolResultCache.Add(CodeListItem);
                }
                if (item.Key.IndexOf(key) >= 0)
                {
                    var CodeListItem = new CodeListItem("SPECIAL", item.Key, item.name, item.Key);
                    PoolResultCache.Add(CodeListItem);
                }
            }            
            return PoolResultCache;

        }







    }
    /// <summary>
    /// 短键池子
    /// </summary>
    public class ShortCutKeyPool : StockPoolAbstraction
    {
        /// <summary>
        /// Rows of short key and display name; each row has exactly two columns.
        /// </summary>
        private string[,] function_short_key_list { get; } = new string[,]
        {
                {"1","上海A股"},
                {"3","深圳A股"},
                {"01","大成交明细"},
                {"02","价量分布"},
                {"03","上证指数"},
                {"04","深证成指"},
                {"05","分时/K线切换"},
                {"06","全部自选"},
                {"08","切换周期"},
                {"10","个股资料"},
                {"43","超级盘口"},
                {"60","涨幅排名"},
                {"61","上海A股涨幅排名"},
                {"63","深圳A股涨幅排名"},
                {"610","北京A股涨幅排名"},
                {"80","综合排名"},
                {"81","上海A股综合排名"},
                {"83","深圳A股综合排名"},
                {"810","北京A股综合排名"},
                {"94","沪深板块"},
                {"CYFX","支撑压力线"},
                {"YLFX","支撑压力线"},
                {"ZCFX","支撑压力线"},
                {"70","支撑压力线"},
                {"HJFX","黄金分割线"},
                {"HJFG","黄金分割线"},
                {"HJFGX","黄金分割线"},
                {"71","黄金分割线"},
                {"311","多周期图"},
                {".01","组合面板.01"},
                {".02","组合面板.02"},
                {"666","组件库"},
        };
        /// <summary>
        /// Filled from the table by InitPool. The indexer assignment lets a later row with the same
        /// key replace an earlier one.
        /// </summary>
        private Dictionary<string, string> short_key_to_name { get; } = new Dictionary<string, string>();

        public ShortCutKeyPool(StockFromWhereType type, PoolDisplayType responsetype) : base(type, responsetype)
        {
        }

        /// <summary>
        /// Called from the base constructor. This works because C# runs this class's property
        /// initializers before the base constructor, so both the table and the empty dictionary
        /// exist by then.
        /// </summary>
        public override void InitPool()
        {
            if (short_key_to_name.Count < 1)
            {
                init_function_short_key();
            }
        }

        public override async Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            var PoolResultCache = new ResponseDataModel<CodeListItem>()
            {
                DisPlayNames = PoolDisplayType
            };
            foreach (var q in short_key_to_name)
            {
                // Substring match on the key only, not on the name. Example: "6" matches "06",
                // "60", "61", "63", "610" and "666".
                if (q.Key.IndexOf(key) >= 0)
                {
                    var CodeListItem = new CodeListItem("SPECIAL", q.Key, q.Value, q.Key);
                    PoolResultCache.Add(CodeListItem);
                }
            }
            return PoolResultCache;

        }
        private void init_function_short_key()
        {
            // Length counts every cell of the two-dimensional array, so halving it gives the row
            // count: 32 rows make Length 64 and 32 iterations.
            for (var i = 0; i < function_short_key_list.Length / 2; i++)
                short_key_to_name[function_short_key_list[i, 0]] = function_short_key_list[i, 1];
        }
    }

    /// <summary>
    /// Set-backed collection of one pool's hits. Duplicates are dropped according to T's equality,
    /// and enumeration follows HashSet, which does not promise insertion order.
    /// </summary>
    public class ResponseDataModel<T> : ICollection<T> where T : CodeListItem
    {

        /// <summary>
        /// The display type of the pool that produced these hits; each pool sets it from its
        /// PoolDisplayType.
        /// </summary>
        public PoolDisplayType DisPlayNames { get; set; }

        HashSet<T> set = new HashSet<T>();

        public bool IsReadOnly => false;

        public int Count => set.Count;

        public void Add(T item)
        {
            set.Add(item);
        }

        public void Clear()
        {
            set.Clear();
        }
        /// <summary>
        /// A null argument is ignored. Otherwise the other model's items are added to this set, and
        /// this model keeps its own DisPlayNames.
        /// </summary>
        public void Union(ResponseDataModel<T> item)
        {
            if (item == null)
            {
                return;
            }
            this.set.UnionWith(item.set);
        }
        public bool Contains(T item)
        {
            return set.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            set.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return set.GetEnumerator();
        }

        public bool Remove(T item)
        {
            return set.Remove(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return set.GetEnumerator();
        }
        /// <summary>
        /// Goes through Add, so items already present are skipped by the set.
        /// </summary>
        public void AddRange(ICollection<T> reply)
        {
            foreach (var item in reply)
            {
                Add(item);
            }
        }
    }

    public static class ResponseDataModelExtension
    {
        /// <summary>
        /// 对查询的结果进行自定义排序
        /// </summary>
        /// <typeparam name="X"></typeparam>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <param name="IsSorted"></param>
        /// <returns></returns>
        public static ICollection<X> GetOrderT<X>(this ResponseDataModel<X> data, SortType type, bool IsSorted) where X : CodeListItem
        {
            // Returns null when IsSorted is false or when type is not code, name or updatetime.
            // Otherwise it returns a new sorted list and leaves data unchanged.
            if (IsSorted)
            {
                switch (type)
                {
                    case SortType.code:
                        var orderListByCode = data.ToList();
                        // Codes compare as strings, so "100" sorts before "99".
                        orderListByCode.Sort((x1, x2) => x1.code.ToString().CompareTo(x2.code.ToString()));
                        return orderListByCode;
                    case SortType.name:
                        var orderListByName = data.ToList();
                        orderListByName.Sort((x1, x2) => x1.name.ToString().CompareTo(x2.name.ToString()));
                        return orderListByName;
                    case SortType.updatetime:
                        var orderListByTime = data.ToList();
                        // Oldest UpdateTime first.
                        orderListByTime.Sort((x1, x2) => x1.UpdateTime.CompareTo(x2.UpdateTime));
                        return orderListByTime;
                }
            }
            return null;
        }
        /// <summary>
        /// 生成新的查询股票参数
        /// </summary>
        /// <param name="list"></param>
        /// <param name="keymarket"></param>
        /// <returns></returns>
        public static async Task<Dictionary<Security, Security>> ToDictionary(this List<KeyValuePair<string, string>> list, Market keymarket)
        {
            // Each list entry maps a key code to a value of the form "market:code". Entries are
            // grouped by market so that each market needs only one lookup.
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            Dictionary<Security, Security> result_dictionary = new Dictionary<Security, Security>();
            Dictionary<Security, string> key_market = new Dictionary<Security, string>();
            foreach(var item in list)
            {
                // Split keeps the first and last parts, so "7:ABC" gives market "7" and code
                // "ABC". A value with no colon yields the whole string for both.
                var infos = item.Value.Split(':');
                var marketId = infos.First();
                var Code = infos.Last();
                if (!dictionary.ContainsKey(marketId))
                {
                    dictionary[marketId] = new List<string>();
                };
                dictionary[marketId].Add(Code);
                // The result key pairs the caller's market with the entry's key. Its value starts
                // as a placeholder that holds only the code, and key_market records which market
                // to search for it. A repeated key replaces the earlier placeholder and market.
                var result_key = new Security(keymarket.ToString(), item.Key.ToString());
                result_dictionary[result_key] = new Security("null", Code);
                key_market[result_key] = marketId;
            }
            Dictionary<string, List<Security>> item_list = new Dictionary<string, List<Security>>();
            foreach(var item in dictionary.Keys)
            {
                if (dictionary[item].Count > 0)
                {
                    // The market id is parsed as a UInt16, so a non-numeric id throws
                    // FormatException and one above 65535 throws OverflowException.
                    item_list[item] = await SecuritiesExtention.GetSecuritiesByParentMarketID(Convert.ToUInt16(item), dictionary[item], "");
                }
            }
            // Replaces each placeholder with the first security looked up in its own market whose
            // code matches, or null if none matches.
            for(int i=0;i<result_dictionary.Count;i++)
            {
                // Keys and Values are read at the same position i, which pairs each key with its
                // own placeholder. Assigning to an existing key leaves the count unchanged.
                var letlist = item_list[key_market[result_dictionary.Keys.ElementAt(i)]].FirstOrDefault(it => it.Code.ToString().Equals(result_dictionary.Values.ElementAt(i).Code.ToString()));
                result_dictionary[result_dictionary.Keys.ElementAt(i)] = letlist;
            }
            return result_dictionary;
        }
        /// <summary>
        /// 把后者的数据合并到前者上
        /// </summary>
        /// <param name="dictA"></param>
        /// <param name="dictB"></param>
        public static void Merge(this Dictionary<Security, List<Security>> dictA, Dictionary<Security, Security> dictB)
        {
            // Null values from dictB are skipped. Each other value is appended to the matching
            // list in dictA or starts a new one. Example: dictA {K:[X]} merged with {K:Y, L:null}
            // gives {K:[X,Y]}.
            foreach (var key in dictB.Keys)
            {
                if (dictB[key] != null)
                {
                    if (dictA.ContainsKey(key))
                    {
                        dictA[key].Add(dictB[key]);
                    }
                    else
                    {
                        dictA[key] = new List<Security>() { dictB[key] };
                    }
                }
            }
        }
        /// <summary>
        /// 一键多值转化为一键一值
        /// </summary>
        /// <param name="dictA"></param>
        public static Dictionary<Security, List<Security>> ValueToKey(this Dictionary<Security, List<Security>> dictA)
        {
            // Inverts the map: each security in a value list becomes a key whose list gathers
            // every original key that listed it. Null lists and securities whose market IsBad are
            // skipped. Example: {A:[X,Y], B:[X]} gives {X:[A,B], Y:[A]}.
            var dict = new Dictionary<Security, List<Security>>();
            foreach (var key in dictA.Keys)
            {
                if (dictA[key] != null)
                {
                    foreach (var keys in dictA[key])
                    {
                        //剔除非法值
                        if(!keys.Market.IsBad)
                        {
                            if (dict.ContainsKey(keys))
                            {
                                if (dict[keys] == null)
                                {
                                    dict[keys] = new List<Security>();
                                    dict[keys].Add(key);
                                }
                                else
                                {
                                    dict[keys].Add(key);
                                }
                            }
                            else
                            {
                                dict[keys] = new List<Security>();
                                dict[keys].Add(key);
                            }
                        }
                       
                    }
                }
            }
            return dict;
        }



    }

    /// <summary>
    /// Base for every pool. It holds the pool's type, display type, match method and Priority, and
    /// it supplies name lookups over the realtime data service.
    /// </summary>
    public abstract class StockPoolAbstraction : StockPoolBaseInterface
    {
        #region 循环查询

        private PoolDisplayType poolDisplayType;
        private StockFromWhereType _PoolType;
        private MatchMethod _PoolHowToMatch;



        public abstract void InitPool();

        /// <summary>
        /// The only field requested by the collection overload of RequestName.
        /// </summary>
        List<QuoteField> req_fields = new List<QuoteField>()
        {
           QuoteFields.security_name
        };
        /// <summary>
        /// InitPool is called here, before any derived constructor body runs. An override can
        /// therefore rely only on its own class's field and property initializers and on the two
        /// values set just above.
        /// </summary>
        public StockPoolAbstraction(StockFromWhereType pooltype, PoolDisplayType responsetype)
        {
            PoolType = pooltype;
            PoolDisplayType = responsetype;
            InitPool();
        }
        /// <summary>
        /// Default priority. The manager sorts ascending, so a smaller number is queried and listed
        /// earlier.
        /// </summary>
        public int _Priority = 50;

        public int Priority
        {
            get
            {
                return _Priority;
            }
            set
            {
                _Priority = value;
            }
        }

        public PoolDisplayType PoolDisplayType
        {
            get
            {
                if (!poolDisplayType.Equals(null))
                {
                    return poolDisplayType;
                }
                else
                {
                    throw new Exception("PoolType has not define!!");
                }
            }
            set
            {
                poolDisplayType = value;
            }
        }

        public StockFromWhereType PoolType
        {
            get
            {
                if (!_PoolType.Equals(null))
                {
                    return _PoolType;
                }
                else
                {
                    throw new Exception("PoolType has not define!!");
                }
            }
            set
            {
                _PoolType = value;
            }
        }

        public MatchMethod PoolHowToMatch
        {
            get
            {
                if (!_PoolHowToMatch.Equals(null))
                {
                    return _PoolHowToMatch;
                }
                else
                {
                    throw new Exception("PoolHowToMatch has not define!!");
                }
            }
            set
            {
                _PoolHowToMatch = value;
            }
        }

        /// <summary>
        /// The base versions return null rather than a task; the pools in this document override
        /// only the string overload.
        /// </summary>
        public virtual Task<ResponseDataModel<CodeListItem>> QueryKey(Security security)
        {
            return null;
        }

        public virtual Task<ResponseDataModel<CodeListItem>> QueryKey(string key)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Asks the cached realtime request for the name field of all securities at once. Each
        /// security that comes back with a non-null name becomes an item built from its market,
        /// code and name, tagged with special. Securities without a name are left out, and
        /// DisPlayNames is not set on the result.
        /// </summary>
        public async Task<ResponseDataModel<CodeListItem>> RequestName(ICollection<Security> securities, string special = null)
        {
            ResponseDataModel<CodeListItem> PoolResultCache = new ResponseDataModel<CodeListItem>();
            var reply = new RealtimeReplyDataWithCache(await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, req_fields), securities, req_fields);
            foreach (var it in reply.Data)
            {
                object name = "--";
                if (it.Value.TryGetValue(QuoteFields.security_name, out name) && name != null)
                {
                    PoolResultCache?.Add(new CodeListItem(it.Key.Market.ToString(), it.Key.Code.ToString(), name.ToString(), it.Key.Code.ToString()) { SpecialTag = special });
                }
            }
            return PoolResultCache;
        }

        /// <summary>
        /// Requests only the security name for one security, using its own one-field list. It wraps
        /// the first reply entry, which is null when the reply is empty.
        /// </summary>
        public async Task<RealtimeReplyData> RequestName(Security security, List<QuoteField> fields)
        {
            List<QuoteField> nameFields = new List<QuoteField>()
            {

               QuoteFields.security_name
            };
            var reply = new RealtimeReplyData((await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(security, nameFields)).FirstOrDefault(), security, nameFields);
            return reply;
        }

    }





}
