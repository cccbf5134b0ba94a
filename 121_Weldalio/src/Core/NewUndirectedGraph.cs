/*
 * Holds links between securities in two maps built from the link file: GraphContainerKV from each
 * section's key to its linked securities, and GraphContainerVK as its inverse. Init reads four
 * fixed sections through NewStockLinkClass, merges them, then inverts the result, so queries find
 * links from either side. Query returns the union of both directions, and BondsQuery narrows that
 * to a single match.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class NewUndirectedGraph
    {
        /// <summary>
        /// 类的实例（单例模式）
        /// </summary>
        private static NewUndirectedGraph _Instance = null;

        /// <summary>
        /// 类 需要用到的全局锁
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// 类的实例（单例模式）
        /// </summary>
        public static NewUndirectedGraph Instance
        {
            get
            {
                // Same double-checked locking as NewStockLinkClass.Instance.
                if (_Instance == null)
                {
                    lock (lockobj)
                    {
                        if (_Instance == null)
                            _Instance = new NewUndirectedGraph();
                    }
                }

                return _Instance;
            }
        }

        public Dictionary<Security, List<Security>> GraphContainerKV { get; private set; } = new Dictionary<Security, List<Security>>();

        public Dictionary<Security, List<Security>> GraphContainerVK { get; private set; } = new Dictionary<Security, List<Security>>();

        /// <summary>
        /// 循环获取市场关联
        /// </summary>
        /// <returns></returns>
        public async Task Init()
        {
            // Each section adds to GraphContainerKV; it is reset first, so repeated Init calls
            // rebuild the links rather than append them again.
            GraphContainerKV = new Dictionary<Security, List<Security>>();
            // Sections run in this order and merge into the same map, so a key found in several
            // sections collects links from each.
            await SetDataContent("stock_16_Z_A", Markets.ShanghaiBond);
            await SetDataContent("stock_32_Z_A", Markets.ShenzhenBond);
            await SetDataContent("stock_144_Z_A", Markets.USTD);
            await SetDataContent("stock_32_A_Z", Markets.USZA);

            //Value->Key
            GraphContainerVK = GraphContainerKV.ValueToKey();
        }

        /// <param name="Market_Str"></param>
        /// <param name="market"></param>
        /// <returns></returns>
        private async Task SetDataContent(string Market_Str, Market market)
        {
            try
            {
                // A failure in one section is logged and skipped, so the remaining sections still
                // load.
                var temp_keyvalue = await NewStockLinkClass.Instance.GetStockLinkRelation(Market_Str, market);
                GraphContainerKV.Merge(temp_keyvalue);
            }
            catch (Exception ex)
            {
                Logger.Warning($"关联关系获取失败{ex}", true);
            }
        }

        /// <param name="sec"></param>
        /// <returns></returns>
        public IEnumerable<Security> Query(Security sec)
        {
            //在图容器中存在索引，存在相应的表
            List<Security> temp_list = new List<Security>();
            
            // Scanned with Equals rather than a key lookup, then the found key indexes the map; a
            // security that is both key and value gets both lists with duplicates kept, and no
            // match gives an empty list.
            Security temp_sec = GraphContainerKV.Keys.FirstOrDefault(it => it.Equals(sec));
            if (temp_sec != null)
            {
                temp_list.AddRange(GraphContainerKV[temp_sec]);
            }

            temp_sec = GraphContainerVK.Keys.FirstOrDefault(it => it.Equals(sec));
            if (temp_sec != null)
            {
                temp_list.AddRange(GraphContainerVK[temp_sec]);
            }
            return temp_list;
        }

        /// <param name="sec"></param>
        /// <returns></returns>
        public IEnumerable<Security> Query(string sec)
        {
            //在图容器中存在索引，存在相应的表
            List<Security> temp_list = new List<Security>();

            // Matches code text only and takes the first key with that code in each map, so
            // securities sharing a code across markets yield just one list per map.
            Security temp_sec = GraphContainerKV.Keys.FirstOrDefault(it => it.Code.ToString().Equals(sec));
            if (temp_sec != null)
            {
                temp_list.AddRange(GraphContainerKV[temp_sec]);
            }

            temp_sec = GraphContainerVK.Keys.FirstOrDefault(it => it.Code.ToString().Equals(sec));
            if (temp_sec != null)
            {
                temp_list.AddRange(GraphContainerVK[temp_sec]);
            }
            return temp_list;
        }

        /// <param name="securities"></param>
        /// <returns></returns>
        public IEnumerable<Security> Query(IEnumerable<Security> securities)
        {
            List<Security> return_list = new List<Security>();
            foreach (var security in securities)
            {
                // Calls the singleton's Query rather than this instance's, and concatenates
                // results without removing duplicates.
                var secs = Instance.Query(security).ToList();

                if (secs.Count > 0) return_list.AddRange(secs);
            }
            return return_list;
        }

        /// <param name="sec"></param>
        /// <returns></returns>
        public Security BondsQuery(Security sec)
        {
            IEnumerable<Security> temp_seclist = Query(sec);
            // Only a result of exactly one linked security is returned; zero or several give
            // Security.BadSecurity.
            if (temp_seclist.ToList().Count == 1)
            {
                return temp_seclist.FirstOrDefault();
            }

            return Security.BadSecurity;
        }
    }

}
