using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Push callback with data for one security.
    /// </summary>
    public delegate void OnTradeHistoryDataPushChanged(Security code, TradeHistoryReplyData data);
    /// <summary>
    /// Reply callback with data for one security and date.
    /// </summary>
    public delegate void OnTradeHistoryDataRelyChanged(Security code, string Date, TradeHistoryReplyData data);

    /// <summary>
    /// 分时图历史数据缓存接口
    /// </summary>
    public interface ITrendDetailsDataCache : IWeldalioInterface
    {
        /// <summary>
        /// Parses date using format, which defaults to yyyyMMdd, so 20180723 gives 23 July 2018.
        /// </summary>
        DateTime GetDateTime(Security code, string date, string format = "yyyyMMdd");

        /// <summary>
        /// request コード　
        /// </summary>
        /// <returns>指定された証券に</returns>
        Task<TradeHistoryReplyData> RequestData(Security code, DateTime date);

        /// <summary>
        /// タイム　ラインの履歴データを取得する
        /// </summary>
        /// <param name="time">データを取得した時間</param>
        TradeHistoryReplyData GetData(Security code, DateTime time);

        /// <summary>
        /// Returns only the requested quote fields for the security at the given time.
        /// </summary>
        Dictionary<Field, FieldValue> GetDataItem(Security code, DateTime time, List<QuoteField> fields);

        /// <summary>
        /// 额外的数据
        /// </summary>
        double GetExtraDataAsDouble(Security code, DateTime date, QuoteField id);

        /// <summary>
        /// サブスクリプション・キーを見つける
        /// </summary>
        /// <param name="guid">サブスクリプション</param>
        TrendDetailsFindKey GetSubInfo(Guid guid);

        /// <summary>
        /// 市場の履歴データをサブスクライブする
        /// </summary>
        /// <returns>注文の GUID。サブスクリプションをキャンセルする場合は、、、
        /// <see cref="CancelSubData(Guid)"/>に渡す</returns>
        Guid SubData(Security code, DateTime date, OnTradeHistoryDataPushChanged handler = null);

        /// <summary>
        /// 注文の GUID。サブスクリプションをキャンセルする
        /// <see cref="SubData(Security, DateTime, OnTradeHistoryDataPushChanged)"/>call
        /// </summary>
        void CancelSubData(Guid guid);
    }
}
