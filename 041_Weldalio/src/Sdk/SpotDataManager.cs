/*
 * Caches spot basis data per short contract symbol and serves futures-to-spot conversion prices
 * from that cache through a lazily created singleton. RequestBasisDataAsync fills the basis cache
 * from an HTTP snapshot, keeping each contract's default basis entry. GetFuturesConvertPrice reads
 * that cache and memoizes each result by full contract. The constructor subscribes to
 * DateTimeService.DataTimeChange. Once that clock moves more than an hour past the last refresh
 * point, both caches are cleared and a new request starts.
 */
using Flight.Base;
using Weldalio.Core.Extension;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
    public class SpotDataManager
    {
        // 基差数据缓存
        private readonly Dictionary<string, BasisData> _cachedBasisData = new Dictionary<string, BasisData>();
        /// <summary>
        /// Keyed by the full contract passed to GetFuturesConvertPrice. The hourly refresh clears it
        /// together with the basis cache.
        /// </summary>
        private readonly Dictionary<string, double> _cachedFuturesConvertPriceData = new Dictionary<string, double>();
        /// <summary>
        /// Clock time of the last cache refresh. MinValue means no DataTimeChange event has arrived
        /// yet.
        /// </summary>
        private DateTime _lastDateTime = DateTime.MinValue;

        // 构造函数私有化
        private SpotDataManager()
        {
            // Subscribing here happens once, because the Lazy field below creates the only
            // instance.
            DateTimeService.DataTimeChange += DateTimeService_DataTimeChange;
        }

        // 提供静态属性访问单例实例
        public static SpotDataManager Instance => _instance.Value;

        private void DateTimeService_DataTimeChange(DateTime dateTime)
        {
            // The first event only records a baseline, so the first refresh comes more than an
            // hour later. With a baseline of 09:00, an event at exactly 10:00 does not refresh,
            // but one at 10:00:01 does.
            if (_lastDateTime == DateTime.MinValue)
            {
                _lastDateTime = dateTime;
            }

            if (dateTime - _lastDateTime > new TimeSpan(1, 0, 0))
            {
                // The basis cache must be cleared first, because RequestBasisDataAsync returns
                // early while it holds entries. Clearing the convert cache stops old memoized
                // prices from being served.
                _cachedBasisData.Clear();
                _cachedFuturesConvertPriceData.Clear();
                _lastDateTime = dateTime;
                //请求基差数据
                RequestBasisDataAsync();
            }
        }

        /// <summary>
        /// 异步请求基差数据
        /// </summary>
        public async Task RequestBasisDataAsync()
        {
            try
            {
                // 如果已有缓存数据则返回
                if (_cachedBasisData.Count > 0)
                {
                    // A non-empty cache makes each call a no-op until the hourly clear, even if
                    // only some contracts were stored.
                    return;
                }

                // 发起HTTP请求获取基差数据
                string response = string.Empty;
                response = await Weldalio.Util.HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.阈值基差RateFuturesBasisProfitSnapshotV3), "application/x-www-form-urlencoded", 4000, null, null, null);
                // A null response leaves the cache empty, so the next call tries again.
                if (response == null) return;
                var apiResponse = JsonHelper.DeserializeObjectByString<ApiResponse>(response);

                // Only Code 0 with a data list is used. Any other response leaves the cache
                // unchanged and is not logged.
                if (apiResponse?.Code == 0 && apiResponse.Data != null)
                {
                    foreach (var contractData in apiResponse.Data)
                    {
                        string symbol = contractData.Contract;

                        if (!string.IsNullOrEmpty(symbol))
                        {
                            // Entries are keyed by short symbol. If several contracts share one
                            // short symbol, each overwrites the last, so the last one in the
                            // response wins.
                            string shortSymbol = FuturesKindTypeClass.GetHomeSecurityTypeStr(symbol);

                            foreach (var basisItem in contractData.BasisContractList)
                            {
                                // Only the first item whose DefaultValue is exactly "Y" is kept. A
                                // contract with no such item adds no entry, and later lookups for
                                // it return NaN.
                                if (basisItem.DefaultValue == "Y")
                                {
                                    _cachedBasisData[shortSymbol] = basisItem;
                                    break; // 假设只有一个默认合约，找到后即可跳出内层循环
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries stored before the exception stay cached. Because the cache is then
                // non-empty, they block a new fetch until the next hourly clear.
                APMLogger.AddQuoteExceptionAndLocal(ex, $"Error fetching basis data for contract: {ex.Message}", "");
            }
        }

        public double GetFuturesConvertPrice(string contract)
        {
            //先从字典里取值
            if (_cachedFuturesConvertPriceData.TryGetValue(contract, out double convertPrice))
            {
                // A cache hit skips the basis lookup entirely until the next hourly refresh clears
                // the cached value.
                return convertPrice;
            }
            // On a miss, the basis entry is found by the same short symbol RequestBasisDataAsync
            // used as its key.
            string shortContract = FuturesKindTypeClass.GetHomeSecurityTypeStr(contract);
            if (_cachedBasisData.TryGetValue(shortContract, out BasisData basisData1) && basisData1 != null)
            {
                //处理期货转现价
                convertPrice = basisData1.FuturesConvertPrice.ValueAsDouble();
                // If two full contracts map to one short symbol, each gets its own memo entry
                // holding the same price.
                _cachedFuturesConvertPriceData[contract] = convertPrice;

                return convertPrice;
            }
            // NaN is not memoized, so once the basis cache fills, a later call for the same
            // contract finds its price.
            return double.NaN;
        }


        // 单例的静态字段
        private static readonly Lazy<SpotDataManager> _instance =
            new Lazy<SpotDataManager>(() => new SpotDataManager());
    }
    // API响应模型
    public class ApiResponse
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public List<ContractData> Data { get; set; }
    }

    // 合约数据模型
    public class ContractData
    {
        public string Contract { get; set; }
        public List<BasisData> BasisContractList { get; set; }
    }

    // 基差数据模型
    public class BasisData
    {
        /// <summary>
        /// 衡阳现货指数LH
        /// </summary>
        public string SpotIndexName { get; set; }
        /// <summary>
        /// 商品名称 碳酸锂
        /// </summary>
        public string VarietyName { get; set; }
        /// <summary>
        /// 中文名称 lc2511,798.5
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 合约
        /// </summary>
        public string Contract { get; set; }
        /// <summary>
        /// 交易所
        /// </summary>
        public string DataSource { get; set; }
        /// <summary>
        /// 00:30
        /// </summary>
        public string SpotUpdTime { get; set; }
        /// <summary>
        /// 2025-10-29
        /// </summary>
        public string TranDate { get; set; }
        /// <summary>
        /// 22
        /// </summary>
        public int SpotIndexId { get; set; }
        /// <summary>
        /// 期货价格84350
        /// </summary>
        public string FuturesPrice { get; set; }
        /// <summary>
        /// 期货转现价77300
        /// </summary>
        public string FuturesConvertPrice { get; set; }
        /// <summary>
        /// 期货收盘价78550
        /// </summary>
        public string ClosePrice { get; set; }
        /// <summary>
        /// 期货结算价78450
        /// </summary>
        public string SettlePrice { get; set; }
        /// <summary>
        /// 收盘基差值-515
        /// </summary>
        public string CloseBasisValue { get; set; }
        /// <summary>
        /// 结算基差值-715
        /// </summary>
        public string SettleBasisValue { get; set; }
        /// <summary>
        /// 收盘基差率
        /// </summary>
        public string CloseBasisRate { get; set; }
        /// <summary>
        /// 结算基差率
        /// </summary>
        public string SettleBasisRate { get; set; }
        /// <summary>
        /// 默认值Y
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// 收盘均价78500
        /// </summary>
        public string AverageClose { get; set; }
        /// <summary>
        /// 结算均价78450
        /// </summary>
        public string AverageSettle { get; set; }
    }
}
