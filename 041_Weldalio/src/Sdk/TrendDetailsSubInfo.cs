/*
 * Holds one subscription to pushed trade-history data: its id, security, date and callback. It
 * also holds a lookup key that the constructor builds from the same security and date. All
 * properties are get-only, so the key always matches Code and Date.
 */
using System;
using Weldalio.Core;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 历史分时明细订阅信息管理 管理订阅者归属的键，以及订阅有回调
    /// </summary>
    class TrendDetailsSubInfo
    {
        /// <summary>
        /// 当前数据源的回调，获取最新数据
        /// </summary>
        public OnTradeHistoryDataPushChanged ChangedHandler { get; }
        /// <summary>
        /// 订阅标识，通过此标识进行取消订阅，取消订阅的具体行为还必须附带上key和没有回调函数的TrendDetailsSubInfo对象
        /// </summary>
        public Guid SubScribeId { get; }
        /// <summary>
        /// 对应的品种
        /// </summary>
        public Security Code { get; }
        /// <summary>
        /// 对应的日期
        /// </summary>
        public DateTime Date { get; }

        public TrendDetailsFindKey FindKey { get; }

        public TrendDetailsSubInfo(Guid id, Security code, DateTime date, OnTradeHistoryDataPushChanged handler)
        {
            ChangedHandler = handler;
            SubScribeId = id;
            Code = code;
            Date = date;
            // FindKey is built from the same code and date stored above.
            FindKey = new TrendDetailsFindKey(code, date);
        }
    }
}
