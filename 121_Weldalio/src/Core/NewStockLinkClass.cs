/*
 * Loads the link ini file into a cached IniDictionary and turns one section at a time into a map
 * from a security to its linked security. Each entry's key is a code in the caller's market and
 * its value reads parent-market id, a colon, then code; codes are fetched per parent market and
 * matched back by code. GetStockLink loads the file and then rebuilds NewUndirectedGraph, whose
 * Init calls GetStockLinkRelation and so depends on the cache being set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 新的关联数据类
    /// </summary>
    public class NewStockLinkClass
    {
        #region 静态属性  新的关联接口->单例

        /// <summary>
        /// 类的实例（单例模式）
        /// </summary>
        private static NewStockLinkClass _Instance = null;

        /// <summary>
        /// 类 需要用到的全局锁
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// 类的实例（单例模式）
        /// </summary>
        public static NewStockLinkClass Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from creating two
                // instances.
                if (_Instance == null)
                {
                    lock (lockobj)
                    {
                        if (_Instance == null)
                            _Instance = new NewStockLinkClass();
                    }
                }
                return _Instance;
            }

        }

        #endregion

        /// <summary>
        /// 基础路径
        /// </summary>
        private readonly string stockLinkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\internal\StockLink.ini");

        /// 非空时表示已经请求并且得到结果
        private IniDictionary DicNamesToKeyValues { get; set; }

        /// <summary>
        /// 得到关联别名
        /// </summary>
        /// <param name="section_name"></param>
        /// <param name="keymarket"></param>
        /// <returns></returns>
        public async Task<Dictionary<Security, Security>> GetStockLinkRelation(string section_name, Market keymarket)
        {
            Dictionary<Security, Security> result_dictionary = new Dictionary<Security, Security>();
            IniSection sub_dictionary;

            // Returns an empty dictionary when the file has not been loaded or the section is
            // absent.
            if (DicNamesToKeyValues != null && DicNamesToKeyValues.TryGetValue(section_name, out sub_dictionary))
            {
                var utilityDic = new Dictionary<string, List<string>>();
                var key_parent = new Dictionary<Security, string>();
                foreach (var kv in sub_dictionary)
                {
                    // Only the first and last parts are used, so "48:ABC" gives parent "48" and
                    // code "ABC"; a value without ':' uses the whole string for both.
                    var name_mid_TupleArray = kv.Value.Split(':');

                    var parent_mid = name_mid_TupleArray.First();
                    var code = name_mid_TupleArray.Last();

                    if (!utilityDic.ContainsKey(parent_mid))
                    {
                        utilityDic[parent_mid] = new List<string>();
                    }
                    utilityDic[parent_mid].Add(code);


                    var result_key = new Security(keymarket.ToString(), kv.Key.ToString());
                    // Placeholder under the "SPECIAL" market holding only the code until the real
                    // security is fetched below.
                    result_dictionary[result_key] = new Security("SPECIAL", code);
                    key_parent[result_key] = parent_mid;
                }

                var item_list = new Dictionary<string, List<Security>>();
                foreach (var item in utilityDic.Keys)
                {
                    if (utilityDic[item].Count > 0)
                    {
                        // Convert.ToUInt16 throws on a non-numeric parent id, and the exception
                        // leaves this method.
                        item_list[item] = await SecuritiesExtention.GetSecuritiesByParentMarketID(Convert.ToUInt16(item), utilityDic[item], "");
                    }
                }

                // Replaces each placeholder with the first security fetched for its own parent
                // market with the same code.
                for (int i = 0; i < result_dictionary.Count; i++)
                {
                    // When no fetched security has that code, FirstOrDefault gives null and the
                    // entry's value becomes null, which Merge later skips.
                    var item = item_list[key_parent[result_dictionary.Keys.ElementAt(i)]].FirstOrDefault(it => it.Code.ToString().Equals(result_dictionary.Values.ElementAt(i).Code.ToString()));

                    result_dictionary[result_dictionary.Keys.ElementAt(i)] = item;
                }
            }

            return result_dictionary;
        }

        /// <summary>
        /// 请求新的关联数据
        /// </summary>
        /// <returns></returns>
        public async Task RequestNewStockLink()
        {
            // Clearing the cache forces GetStockLink to reread the file.
            DicNamesToKeyValues = null;
            await GetStockLink();
        }

        /// <summary>
        /// 得到新的关联
        /// </summary>
        /// <returns></returns>
        public async Task GetStockLink()
        {
            // The file is read only when nothing is cached or the cache is empty, but the graph
            // below is rebuilt on every call.
            if (DicNamesToKeyValues == null || DicNamesToKeyValues.Count == 0)
            {
                DicNamesToKeyValues = new IniDictionary();

                var path = stockLinkPath;

                DicNamesToKeyValues = WeldalioHelper.ParseIniFile(path, WeldalioHelper.ParseIniFlag.TrimValue);
            }

            await NewUndirectedGraph.Instance.Init();
        }
    }
}
