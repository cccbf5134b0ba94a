/*
 * Routes v2 requests to sessions held in SessionDictionary. PickSession starts from the session
 * registered under the empty key, then reads the request id from the request string and looks up
 * its server tag. A market_ids tag picks a session whose server group supports the request's
 * parent market, with fallbacks on the raw market code. Any other tag picks a session whose
 * comma-separated dictionary key lists it. When no rule applies or nothing matches, the empty-key
 * session is returned.
 */
using Weldalio.Core.Protocols;
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Protocols.V2
{
    /// <summary>
    /// 專用於回應用戶端 v2 協議的 session 管理器
    /// 實作 IDataSessionDispatcher 介面的所有方法，用於管理和分派資料請求到對應的 session
    /// </summary>
    internal class DataSessionDispatcherV2 : DataSessionDispatcher<DataRequestV2, DataResponseV2, DataSubscriptionV2, DataPushJob, DataSessionV2>
    {
        /// <summary>
        /// 建立 Protocol v2 的 Session 管理器實例，並初始化內部的 SessionService
        /// </summary>
        public DataSessionDispatcherV2()
        {
            // Every client this dispatcher's sessions create is a plain BinaryPackClient.
            this.SessionService = new BinaryPackSessionOperation();
        }

        /// <summary>
        /// Implements IDataSessionDispatcher.PickSession
        /// 並根據 Protocol 決定使用哪個 session
        /// </summary>
        /// <param name="info">包含要求資訊的 RequestInfo 物件</param>
        /// <returns>用於連接的 session</returns>
        public override DataSessionV2 PickSession(RequestInfo info)
        {
            //邏輯會有點特殊 v2 client 傳進來的 Key 都是 String.empty
            //建立了與服務端的連線之後 會給一個key當作區分
            //需要在slot client service啟動後 由server查詢提供可用的市場後由service去呼叫dispatcher註冊 去選擇下次要使用哪個session連線
            DataSessionV2 targetSession;
            // Stays null when no session is registered under the empty key, and that null is then
            // the result of every fallback.
            SessionDictionary.TryGetValue(string.Empty, out targetSession);

            #region client with Region V2 selection code
            Dictionary<string, string> requestParams = WeldalioHelper.ParseKeyValueString(info.RequestString);

            if (requestParams.TryGetValue("id", out string requestIDString))
            {
                // Convert.ToUInt32 throws on a non-numeric or negative id, so a bad id fails
                // instead of falling back.
                RequestTypeV2 rType = new RequestTypeV2(Convert.ToUInt32(requestIDString));

                if (Constants.RequestTypeV2Dictionary.TryGetValue(rType, out var reqInfo))
                {
                    IEnumerable<DataSessionV2> availableSessions = null;

                    if (reqInfo.ServerTag == "market_ids")
                    {
                        // 將傳入的市場代碼轉換為內部支援的市場格式
                        requestParams.TryGetValue("market", out string market_string);
                        // A request of this kind without a "market" parameter leaves market_string
                        // null, and the empty market is parsed in its place.
                        Market cMarket = Market.Parse(market_string ?? string.Empty);
                        Market parent_market = cMarket.ParentMarket;
                        // This query is lazy, so it is evaluated again by each Any and First call
                        // below.
                        availableSessions = SessionDictionary
                                    .Where((kv) => kv.Value.CurrentServerGroup.SupportedMarkets.Contains(parent_market))
                                    .Select((kv) => kv.Value);

                        if (market_string != null && !availableSessions.Any())
                        {
                            //如果區域母市場不存在 則看看是否是有效市場
                            if (market_string.Length == 2)
                            {
                                availableSessions = SessionDictionary
                                    .Where((kv) => kv.Value.CurrentServerGroup.SupportedMarkets.FirstOrDefault(ma => ma.IsMatchMainMarketName(market_string)) != default)
                                    .Select((kv) => kv.Value);
                            }
                            else if(market_string.Length > 3)
                            {
                                // Example: a market code of "XYZW" is cut to "XYZ" and compared
                                // with each supported market's string form. A code of exactly
                                // three characters gets no fallback.
                                var parentMarketCode = market_string.Substring(0,3);
                                availableSessions = SessionDictionary
                                    .Where((kv) => kv.Value.CurrentServerGroup.SupportedMarkets.Any((p) => p.ToString() == parentMarketCode))
                                    .Select((kv) => kv.Value);
                            }
                        }
                    }
                    else
                    {
                        // Keys are split on commas with no trimming. A key of "a,b" matches tag
                        // "b", but "a, b" yields " b" and does not.
                        availableSessions = SessionDictionary
                                .Where((kv) => kv.Key.Split(',').Contains(reqInfo.ServerTag))
                                .Select((kv) => kv.Value);
                    }

                    if (availableSessions.Any())
                    {
                        // Dictionary enumeration order decides which of several matching sessions
                        // is chosen.
                        return availableSessions.First();
                    }
                    else
                    {
                        return targetSession;
                    }
                }
            }
            #endregion


            return targetSession;
        }

        /// <summary>
        /// 取得所有的 session.
        /// </summary>
        /// <returns>session 列表</returns>
        public IEnumerable<DataSessionV2> GetAllSessions()
        {
            // Returns a lazy view, so sessions added or removed later show up when it is
            // enumerated.
            return this.SessionDictionary.Select((item) => item.Value);
        }
    }
}
