/*
 * Loads futures securities into in-memory lists, one list per exchange or category, through a
 * lazily built singleton. The private constructor starts fourteen requests without awaiting them.
 * Twelve requests fetch block securities sorted by name and append them into the existing list
 * objects. Two requests replace the main-contract list, the night-session list and the
 * variety-to-industry dictionary. Instance therefore returns before any data arrives, and readers
 * can see empty collections until the requests finish. A failure in any request is logged, and the
 * other collections keep whatever they received.
 */
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Interface;
using Weldalio.Sdk.FuturePro;
using Weldalio.Util;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;

namespace Weldalio.CompositeControl.WatchAssist
{
    public class WatchAssistFilterCache
    {
        /// <summary>
        /// Guards the first creation of the shared instance in Instance.
        /// </summary>
        private static readonly object _syncLock = new object();
        private static WatchAssistFilterCache _instance;

        /// <summary>
        /// 主力合约
        /// </summary>
        public List<Security> MainContractSecutiry { get; private set; } = new List<Security>();
        /// <summary>
        /// 夜盘
        /// </summary>
        public List<Security> NightSecurity { get; private set; } = new List<Security>();
        /// <summary>
        /// 芝加哥CME
        /// </summary>
        public List<Security> ChicagoCMESecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 纽约NYMEX
        /// </summary>
        public List<Security> NewYorkNYMEXSecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 纽约COMEX
        /// </summary>
        public List<Security> NewYorkCOMEXSecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 芝加哥CBOT
        /// </summary>
        public List<Security> ChicagoCBOTSecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 纽约ICE
        /// </summary>
        public List<Security> NewYorkICESecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 伦敦ICE
        /// </summary>
        public List<Security> LondonICESecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 伦敦LME
        /// </summary>
        public List<Security> LondonLMESecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 新加坡SGX
        /// </summary>
        public List<Security> SingaporeSGXSecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 马来BMD
        /// </summary>
        public List<Security> MalaysiaBMDSecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 上海能源
        /// </summary>
        public List<Security> ShangHaiEngery { get; private set; } = new List<Security>();
        /// <summary>
        /// 股指
        /// </summary>
        public List<Security> StockIndexSecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 国债
        /// </summary>
        public List<Security> TreasurySecurities { get; private set; } = new List<Security>();
        /// <summary>
        /// 品种行业关联字典
        /// </summary>
        public Dictionary<string, List<string>> DicVarietyIndustry = new Dictionary<string, List<string>>();

        /// <summary>
        /// InitCache is not awaited. The returned task is dropped, and loading continues in the
        /// background after construction returns.
        /// </summary>
        private WatchAssistFilterCache()
        {
            InitCache();
        }

        private async Task InitCache()
        {
            // Each call starts its request immediately, so all fourteen run concurrently rather
            // than one after another.
            List<Task> taskArray = new List<Task>()
            {
                RequestBlockSecurity(Blocks.Chicago_CME.id,ChicagoCMESecurities),
                RequestBlockSecurity(Blocks.NewYork_Nymex.id,NewYorkNYMEXSecurities),
                RequestBlockSecurity(Blocks.NewYork_Comex.id,NewYorkCOMEXSecurities),
                RequestBlockSecurity(Blocks.Chicago_Cbot.id,ChicagoCBOTSecurities),
                RequestBlockSecurity(Blocks.NewYork_Ice.id,NewYorkICESecurities),
                RequestBlockSecurity(Blocks.London_Ice.id,LondonICESecurities),
                RequestBlockSecurity(Blocks.London_Lme.id,LondonLMESecurities),
                RequestBlockSecurity(Blocks.Singapore_Sgx.id,SingaporeSGXSecurities),
                RequestBlockSecurity(Blocks.Malaysia_Bmd.id,MalaysiaBMDSecurities),
                RequestBlockSecurity(Blocks.ShanghaiEngery.id,ShangHaiEngery),
                RequestBlockSecurity(Blocks.index_futures.id,StockIndexSecurities),
                RequestBlockSecurity(Blocks.country_futures.id,TreasurySecurities),
                InitMainContract(),
                InitNightSecurity()
            };

            try
            {
                // WhenAll waits for every task, even when some fail. The catch then logs one
                // exception, and lists filled by successful tasks stay populated.
                await Task.WhenAll(taskArray);
            }
            catch (System.Exception e)
            {
                LogHelper.Quote.LogError($"Init WatchAssistFilterCache error：{e}");
            }
        }

        private async Task InitNightSecurity()
        {
            // Assigns a new list object. A caller that read NightSecurity earlier keeps the old,
            // empty initial list.
            NightSecurity = await FuturesNightClass.Getinstance().GetFuturesNightInfo();
        }

        /// <summary>
        /// Appends into the list object it is given, so the block properties keep one reference
        /// that fills in place. Repeated calls for the same list would add duplicates.
        /// </summary>
        private async Task RequestBlockSecurity(int blockId, List<Security> resultList)
        {
            // Requests the block's securities sorted by security name in descending order.
            var sortArg = new SortArgs(0, 0, SortOrder.Descending, QuoteFields.security_name);
            var data = await DataCenterWrap.RequestSortedCollectionV2(blockId, sortArg);
            var result = new SortedCollectionReplyData(data, sortArg, false);
            // A reply with no securities leaves the target list unchanged, which is empty on first
            // load.
            if (result.securities != null)
            {
                resultList.AddRange(result.securities);
            }
        }

        private async Task InitMainContract()
        {
            // These two awaits run one after the other. The dictionary is requested only after the
            // main contracts arrive, and is never loaded if that first request throws.
            MainContractSecutiry = await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
            DicVarietyIndustry = await IndustrySecurityClass.Getinstance().GetVarietyIndustryDic();
        }

        public static WatchAssistFilterCache Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from building two
                // instances.
                if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new WatchAssistFilterCache();
                        }
                    }
                }
                return _instance;
            }
        }

    }
}
