/*
 * Routes a request to one of the sessions held by the base manager, with
 * BinaryPackSessionOperation as its session operation. FindSession matches an explicit key first.
 * Without a key it parses the request string, looks up the request type, and picks a session by
 * market or by server tag. The session stored under the empty-string key is the fallback on that
 * second path, and the result is null when no such session exists.
 */
using App.Parsing;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DataProtocolHandlers
{
    internal class SessionRouter : SessionManagerBase<DataRequestV2, DataResponseV2, DataSubscriptionV2, DataPushJob, DataSessionV2>
    {
        public SessionRouter()
        {
            SetSessionOperation(new BinaryPackSessionOperation());
        }

        public override DataSessionV2 FindSession(RequestInfo info)
        {
            // An explicit key is matched against each session's ServiceTags; no match returns null
            // here, not the default session.
            if (!string.IsNullOrEmpty(info.Key))
                return GetAllSessions().FirstOrDefault(z => z.CurrentServerGroup.ServiceTags.Contains(info.Key));

            GetSessionMap().TryGetValue(string.Empty, out DataSessionV2 defSession);

            // RequestString is split into name/value pairs on '&', so "RequestType=5&marketid=AB"
            // yields RequestType and marketid entries; a missing or unknown RequestType falls
            // through to the default session.
            var param = WeldalioHelper.ParseKeyValueString(info.RequestString, true, '&');

            if (param.TryGetValue("RequestType", out var protocolString))
            {
                // A RequestType value that is not numeric makes Convert.ToUInt32 throw.
                RequestTypeV2 requestType = new RequestTypeV2(Convert.ToUInt32(protocolString));
                
                if (Weldalio.Core.Data.Constants.RequestTypeV2Dictionary.TryGetValue(requestType, out var typeInfo))
                {
                    IEnumerable<DataSessionV2> sessionList = null;

                    if (typeInfo.ServerTag == "M")
                    {
                        //查询是否有与主站相关的服务器端，如果没有则多级查询
                        if (!param.TryGetValue("marketid", out var marketId))
                            return defSession;
                        var myMarket = Market.Parse(marketId);
                        var parentMarket = myMarket.ParentMarket;

                        // First try sessions whose supported markets include the parent of the
                        // requested market.
                        sessionList = GetSessionMap().Where(z => z.Value.CurrentServerGroup.SupportedMarkets.Contains(parentMarket)).Select(z => z.Value);

                        if (!sessionList.Any())
                        {
                            if (marketId.Length == 2)//主站市场ID，只有两位，返回
                                sessionList = GetSessionMap().Where(z => z.Value.CurrentServerGroup.SupportedMarkets.FirstOrDefault(z => z.IsMatchMainMarketName(marketId)) != null)
                                    .Select(z => z.Value);
                            else if (marketId.Length > 3)//子市场，包括港详细市场
                            {
                                // An ID such as "ABCDE" is cut to "ABC" and compared with each
                                // supported market's ToString; a three-character ID that missed
                                // the parent search gets no second attempt.
                                string innerMarket = marketId.Substring(0, 3);
                                sessionList = GetSessionMap().Where(z => z.Value.CurrentServerGroup.SupportedMarkets.Any(z => z.ToString() == innerMarket))
                                    .Select(z => z.Value);
                            }
                        }
                    }
                    else//非主站服务器端，搜索服务器端是否存在，如果不存在，则直接返回
                    {
                        // Map keys may list several tags separated by commas, so key "X,Y" matches
                        // ServerTag "Y".
                        sessionList = GetSessionMap().Where(z => z.Key.Split(',').Contains(typeInfo.ServerTag))
                            .Select(z => z.Value);
                    }

                    if (sessionList.Any())
                    {
                        // When several sessions match, the first in the map's enumeration order
                        // wins.
                        return sessionList.First();
                    }
                    else//不存在服务器组
                        return defSession;

                }
            }

            return defSession;
        }

        /// <summary>
        /// Hides the base member with new, so through a SessionRouter reference it yields every
        /// session in the map.
        /// </summary>
        public new IEnumerable<DataSessionV2> GetSessionOperation()
        {
            return GetSessionMap().Select(z => z.Value);
        }
    }
}
