/*
 * Keeps a process-wide map between exchange contract codes and quote-server security codes for
 * arbitrage contracts, and translates codes in both directions. InitArbitrageCodeDic queries the
 * markets Markets.UDFM and Markets.UZFM through GetArbitrageContractInfosFromQuoteServer. When the
 * live result is empty it falls back to a JSON copy held by FuturesDataBackupManager. It then
 * swaps the map under _lockObj and writes the result back to that backup. TryGetExchangeCode and
 * TryGetQuoteCode read the map; while it is empty they start a load without awaiting it and return
 * false, so lookups keep failing until a load completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using WelmeVan;
using Weldalio.Sdk.FuturePro;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Sdk;

namespace Weldalio.Sdk
{
    public class ArbitrageContractManager
    {
        /// <summary>
        /// Guards only creation of the singleton; the code map is guarded by _lockObj instead.
        /// </summary>
        private static readonly object _objLock = new object();
        private static ArbitrageContractManager _instance;
        /// <summary>
        /// Key is the original_code value reported by the quote server and value is the security's
        /// Code; the map is replaced as a whole, never edited in place.
        /// </summary>
        private Dictionary<string, string> _dicArbitrageCode = new Dictionary<string, string>();
        private readonly object _lockObj = new object();

        private ArbitrageContractManager()
        {
        }

        public static ArbitrageContractManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from creating two instances.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ArbitrageContractManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public async Task InitArbitrageCodeDic()
        {
            Dictionary<string, string> dicCode = new Dictionary<string, string>();
            List<Market> markets = new List<Market>();
            markets.Add(Markets.UDFM);
            markets.Add(Markets.UZFM);
            foreach (Market market in markets)
            {
                var marketDic = await GetArbitrageContractInfosFromQuoteServer(market);
                foreach (var item in marketDic)
                {
                    // Add throws ArgumentException when the same original code comes from both
                    // markets, which ends the whole initialization before the map is replaced.
                    dicCode.Add(item.Key, item.Value);
                }
            }
            // Only a completely empty live result uses the backup; a partial result, such as one
            // market timing out, is used as is and also overwrites the backup.
            if (!dicCode.Any())
            {
                var cache = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.ARBITRAGEQUOTECODEDIC.ToString());
                var codeDic = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(cache);
                // With a missing or empty backup the current map stays unchanged and nothing is
                // written back.
                if (codeDic == null || !codeDic.Any())
                {
                    LogHelper.Quote.LogError("get arbitrage cache error");
                    return;
                }
                dicCode = codeDic;
            }
            // Swapping the reference under the lock means readers see either the old map or the
            // new one, never a half-filled one.
            lock (_lockObj)
            {
                _dicArbitrageCode = dicCode;
            }

            string value = JsonHelper.SerializeObjectByModel(_dicArbitrageCode);
            // UpdateDataAsync is not awaited, so this method can complete before the backup is
            // written; a map that came from the backup is saved again unchanged.
            FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.ARBITRAGEQUOTECODEDIC.ToString(), value);
        }

        /// <summary>
        /// 获取套利交易所代码和行情代码字典(key: 交易所代码; value：行情代码)
        /// </summary>
        private async Task<Dictionary<string, string>> GetArbitrageContractInfosFromQuoteServer(Market market)
        {
            // A timeout gives an empty map, which lets InitArbitrageCodeDic fall back to the
            // backup when every market fails.
            var dataResponse = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.unusual_type, SortOrder.DESC);
            if (dataResponse.IsTimeOutResponse)
            {
                LogHelper.Quote.LogError(string.Format("request {0} arbitrage timeout", market));
                return new Dictionary<string, string>();
            }
            MarketListReplyData arbitrageReplyData = new MarketListReplyData(dataResponse);
            Dictionary<string, string> dicCode = new Dictionary<string, string>();
            if (arbitrageReplyData.securities != null)
            {
                // Second round trip that fetches only the original_code field for every security
                // in the list.
                IEnumerable<DataResponseV2> results = await NewProtocol.DataCenter.RequestRealtimeV2(arbitrageReplyData.securities, new List<QuoteField>() { QuoteFields.original_code });
                var replyData = new RealtimeReplyData(results, arbitrageReplyData.securities, new List<QuoteField>() { QuoteFields.original_code });
                Dictionary<Security, Dictionary<Field, object>> data = (Dictionary<Security, Dictionary<Field, object>>)replyData.data;
                foreach (KeyValuePair<Security, Dictionary<Field, object>> item in data)
                {
                    if (item.Value != null)
                    {
                        item.Value.TryGetValue(QuoteFields.original_code,out object codeValue);
                        var code = codeValue?.ToString();
                        if (!string.IsNullOrEmpty(code))
                        {
                            // Indexer assignment keeps the last security seen for a repeated
                            // original code instead of throwing; two securities reporting code X
                            // leave X mapped to the one enumerated later.
                            dicCode[code] = item.Key.Code.ToString();
                        }
                    }
                }
            }

            return dicCode;
        }

        public bool TryGetExchangeCode(string securityCode, out string exchangeCode)
        {
            // The output defaults to the input, so on false the caller gets its own code back
            // unchanged.
            exchangeCode = securityCode;
            lock (_lockObj)
            {
                if (!_dicArbitrageCode.Any())
                {
                    // The returned task is dropped, so this call returns false at once and any
                    // exception from the load is not observed here.
                    InitArbitrageCodeDic();
                    return false;
                }
                // Reverse lookup scans every entry; with no match FirstOrDefault yields a default
                // pair whose Value is null, which the next check treats as not found, and if
                // several keys share a value the first enumerated wins.
                var pair = _dicArbitrageCode.FirstOrDefault(r => r.Value == securityCode);
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    exchangeCode = pair.Key;
                    return true;
                }
            }


            return false;

        }

        public bool TryGetQuoteCode(string exchangeCode, out string securityCode)
        {
            // Same default as in TryGetExchangeCode: on false the caller gets its input back.
            securityCode = exchangeCode;
            // A null or empty code returns false without starting a load.
            if (!string.IsNullOrEmpty(exchangeCode))
            {
                if (!_dicArbitrageCode.Any())
                {
                    InitArbitrageCodeDic();
                    return false;
                }
                lock (_lockObj)
                {
                    // Direct key lookup; a missing key or an empty mapped value both return false.
                    _dicArbitrageCode.TryGetValue(exchangeCode, out string quoteCode);
                    if (!string.IsNullOrEmpty(quoteCode))
                    {
                        securityCode = quoteCode;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
