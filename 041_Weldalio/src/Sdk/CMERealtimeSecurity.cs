/*
 * Builds a shared map from security code text to Market for four exchange blocks. A lazily created
 * singleton fills DicCodeMarket from its constructor by requesting each block's securities sorted
 * by full code ascending and storing each code's Market.
 */
using Weldalio.Core;
using Weldalio.Util;
using Jalsavan.Sdk;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;


namespace Weldalio.Sdk
{
    public class CMERealtimeSecurity
    {   
        private static CMERealtimeSecurity _instance;
        public static CMERealtimeSecurity Instance
        {
            get
            {
                // Checked outside the lock so later calls skip locking, and checked again inside
                // so two threads racing on the first call create only one instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CMERealtimeSecurity();
                        }
                    }
                }
                return _instance;
            }
        }

        public Dictionary<string, Market> DicCodeMarket = new Dictionary<string, Market>();

        public CMERealtimeSecurity()
        {
            // The returned task is not awaited, so the constructor returns while requests may
            // still run and DicCodeMarket can be empty or partial at first.
            InitCodeMarketDictionary();
        }

        /// <summary>
        /// 实时行情，初始化混合code的Market
        /// </summary>
        /// <returns></returns>
        public async Task InitCodeMarketDictionary()
        {
            List<Block> dataCenterIds = new List<Block> { Blocks.NewYork_Comex, Blocks.NewYork_Nymex, Blocks.Chicago_Cbot, Blocks.Chicago_CME };

            foreach (var eachBlock in dataCenterIds)
            {
                try
                {
                    SortArgs sortArgs = new SortArgs(0, 0, SortOrder.ASC, QuoteFields.full_code);
                    SortedCollectionReplyData replyData = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(eachBlock.id, sortArgs), sortArgs);
                    if (replyData.securities.Count == 0) continue;
                    foreach (var security in replyData.securities)
                    {
                        // A code also found in a later block replaces the Market stored by an
                        // earlier one.
                        DicCodeMarket[security.Code.ToString()] = security.Market;
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure in one block is logged with its id, and the loop goes on to the
                    // next block.
                    APMLogger.AddQuoteExceptionAndLocal(ex, "CMERealtimeSecurity.InitCodeMarketDictionary", $"block id:{eachBlock.id},{ex.ToString()}");
                }
            }
        }


        private static object _lock = new object();
    }

}
