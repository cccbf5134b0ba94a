/*
 * Holds one process-wide map from a security to a list of linked securities and answers lookups
 * against it. Init builds one section descriptor per section name and market pair. Each
 * descriptor's Start launches a background task that hands the shared GraphContainerKV dictionary
 * to StockLinkClass.instance.GetStockLinkRelation. Init returns without waiting for those tasks,
 * so Query sees whatever the dictionary holds when it runs. Callers reach the single instance
 * through Instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    internal class StockLinkSectionInfo
    {
        public StockLinkSectionInfo(string name, Market key)
        {
            Sectioname = name;
            KeyMarket = key;
        }
        public string Sectioname { get; private set; }

        public Market KeyMarket { get; private set; }

        public Market ValueMarket { get; set; }

        public bool IsMain { get; private set; } = false;

        public Task InitialTask { get; set; }

        /// <summary>
        /// Runs the load on the thread pool and returns this same object, so Init can construct,
        /// start and store a section in one expression. Set ValueMarket before this call so the
        /// task is certain to see it.
        /// </summary>
        public StockLinkSectionInfo Start(ConcurrentDictionary<Security, List<Security>> kv)
        {
            InitialTask = Task.Run(async () =>
            {
                await StockLinkClass.instance.GetStockLinkRelation(Sectioname, KeyMarket, kv, ValueMarket);
            });

            return this;
        }
    }


    public class UndirectedGraph
    {
        static UndirectedGraph _Instance = null;

        static object lockobj = new object();

        /// <summary>
        /// Keeps every started section so its InitialTask stays reachable. Each further Init call
        /// appends ten more sections and starts ten more tasks.
        /// </summary>
        List<StockLinkSectionInfo> InitailInfoDic = new List<StockLinkSectionInfo>();


        public ConcurrentDictionary<Security, List<Security>> GraphContainerKV { get; private set; } = new ConcurrentDictionary<Security, List<Security>>();

        public static UndirectedGraph Instance
        {
            get
            {
                // The check outside the lock lets later calls skip locking. The repeated check
                // inside the lock means two threads racing on the first call still create only one
                // instance.
                if (_Instance == null)
                {
                    lock (lockobj)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new UndirectedGraph();
                        }
                    }
                }
                return _Instance;
            }
        }

        public void Init()
        {
            // Each line starts its task at once. Sections built without a ValueMarket initializer
            // pass ValueMarket unset.
            InitailInfoDic.Add(new StockLinkSectionInfo("stock_32_A_H", Markets.USZA) { ValueMarket = Markets.HongkongStock }.Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("stock_16_A_H", Markets.USHA) { ValueMarket = Markets.HongkongStock }.Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("stock_16_Z_A", Markets.ShanghaiBond).Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("stock_32_Z_A", Markets.ShenzhenBond).Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("stock_32_A_Z", Markets.USZA) { ValueMarket = Markets.ShenzhenBond }.Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("stock_16_A_B", Markets.USHA) { ValueMarket = Markets.ShanghaiStockB }.Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("stock_32_A_B", Markets.USZA).Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("Stock_176_H_U", Markets.HongkongStock).Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("Stock_16_A_UK", Markets.USHA) { ValueMarket = Markets.UKQBYG }.Start(GraphContainerKV));

            InitailInfoDic.Add(new StockLinkSectionInfo("Stock_144_Z_A", Markets.USTD).Start(GraphContainerKV));
        }

        public IEnumerable<Security> Query(Security sec)
        {
            List<Security> returnresult = new List<Security>();

            // Scans the keys one by one with Equals rather than indexing the dictionary, then
            // reads the value stored under the matched key. A miss leaves the result list empty.
            var secresult = GraphContainerKV.Keys.FirstOrDefault(it => { return it.Equals(sec); });

            if (secresult != null)
            {
                // Copies into a new list, so callers cannot change the stored list through the
                // result.
                returnresult.AddRange(GraphContainerKV[secresult]);
            }

            return returnresult;
        }

        public IEnumerable<Security> Query(string sec)
        {
            List<Security> returnresult = new List<Security>();

            // Matches on the string form of Code, and the first matching key in enumeration order
            // wins.
            var secresult = GraphContainerKV.Keys.FirstOrDefault(it => { return it.Code.ToString().Equals(sec); });

            if (secresult != null)
            {
                returnresult.AddRange(GraphContainerKV[secresult]);
            }

            return returnresult;
        }

    }
}
