/*
 * Loads the securities of the TAS block from the data center and answers membership checks against
 * that cached list. GetCacheTasContractSecutiry requests the block whenever the list is empty and
 * returns the shared list. IsTasContract only reads the list and never starts a load, so it
 * returns false until a load has finished.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Util;


namespace Weldalio.Sdk
{
    public class TasContractClass
    {
        private List<Security> _mainContractSecurities = new List<Security>();
        private static TasContractClass _instance;


        public async Task<List<Security>> GetCacheTasContractSecutiry()
        {
            if (_mainContractSecurities.Count == 0)
            {
                // A failed or empty load leaves the list empty, so the next call requests it
                // again.
                await GetTasContract();
            }

            return _mainContractSecurities;
        }
        async Task GetTasContract()
        {
            try
            {
                var tasargs = new SortArgs(0, 0, SortOrder.ASC, QuoteFields.full_code);
                var tasdatareponse = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.TasSecurities.id, tasargs);
                var taspurereplydata = new SortedCollectionReplyData(tasdatareponse, tasargs);
                _mainContractSecurities = taspurereplydata.securities;
                LogHelper.Quote.LogInfo("加载TAS合约");
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogInfo($"TAS合约加载失败：{ex.Message}");

            }
           
        }

        public bool IsTasContract(Security security)
        {
            // Contains compares with Security's Equals and scans the whole list.
            return _mainContractSecurities.Contains(security);
        }

        public static TasContractClass Getinstance()
        {
            if (_instance == null)
            {
                _instance = new TasContractClass();
            }

            return _instance;
        }
    }
}
