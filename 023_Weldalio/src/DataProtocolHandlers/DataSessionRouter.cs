/*
 * Routes incoming requests to a DataSessionV1 held in SessionDictionary, whose keys are
 * comma-separated tag lists. PickSession starts from the first stored session as a default and
 * then narrows the choice. It tries, in order, the request's Key against server service tags, a
 * CodeID value resolved to a market, and a MarketID value matched against the dictionary keys.
 * FindSessionByKey gives a separate lookup by exact key, then by a single tag, then by the
 * empty-key entry.
 */
using App.Parsing;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace DataProtocolHandlers
{
    class DataSessionRouter : DataSessionDispatcher<DataRequestV1, DataResponseV1, DataSubscriptionV1, DataPushJob, DataSessionV1>
    {

        public DataSessionRouter()
        {
            SessionService = new BinaryPackSessionOperation();
        }

        public DataSessionV1 FindSessionByKey(string key)
        {
            DataSessionV1 re;
            // An exact key match wins first; the tag scan below only runs when the full key string
            // is not stored.
            if (SessionDictionary.TryGetValue(key, out re)) return re;
            else
            {
                foreach (var item in SessionDictionary)
                {
                    // Contains is a cheap substring prefilter; the Split check keeps only
                    // whole-tag matches, so key "12" finds "12,34" but not "123,34".
                    if (item.Key.Contains(key))
                    {
                        string[] tags = item.Key.Split(',');
                        if (tags.Contains(key)) return item.Value;
                    }
                }

                // The empty-key entry acts as a catch-all before giving up with null.
                if (SessionDictionary.TryGetValue(string.Empty, out re)) return re;
                return null;
            }
        }
        
        bool ParseFromSocketID(string socketID,out string gateIndex)
        {
            gateIndex = string.Empty;
            if (string.IsNullOrEmpty(socketID))
            {
                return false;
            }
            

                // Each part that carries a colon is tested, and the first whose trimmed prefix
                // parses as a short wins: "A:1;7:9" yields "7".
                var parts = socketID.Split(new char[] { ',', ';', ' ', '|' });
                foreach (var item in parts)
                {
                    var sp = item.IndexOf(':');
                    // Requiring sp > 0 skips parts that start with a colon, so the prefix is never
                    // empty.
                    if (sp > 0)
                    {
                        var id = item.Substring(0, sp);
                        short number;
                        if (short.TryParse(id.Trim(), out number))
                        {
                            gateIndex = id.Trim();
                            return true;
                        }
                    }
                }
           
            Logger.Error("ApiGate不能从2供应端的SocketID里面得到对应2供应的GateIndex" + socketID);
            return false;
        }

        public override DataSessionV1 PickSession(RequestInfo request)
        {
            // This is null when no sessions are registered, and it is what gets returned when no
            // rule below picks a session.
            DataSessionV1 session = SessionDictionary.Values.FirstOrDefault();
       


            try
            {
                if (!string.IsNullOrEmpty(request.Key))
                {
                    // A set Key returns right away, even when no server group has the tag, so the
                    // default above is not used on this path.
                    session = Sessions.FirstOrDefault(x => x.CurrentServerGroup.ServiceTags.Contains(request.Key));
                    return session;
                }

                IEnumerable<DataSessionV1> session2s=null;
                // CodeID takes precedence over MarketID when both are present.
                var parms = WeldalioHelper. ParseKeyValueString(request.RequestString);
                string codeID;
                string parseOldID;
                if(parms.TryGetValue("CodeID",out codeID) && ParseFromSocketID(codeID,out parseOldID))
                {
                        var market = Market.ParseFromParentOldID(parseOldID);
                        var searchID = market.ToString();
                        session2s = SessionDictionary.Where(x => x.Value.CurrentServerGroup.SupportedMarkets.Contains(market)).Select(x => x.Value);

                        if (!session2s.Any())
                        {
                            if (market.Info.OldID > 0)
                            {
                                //如果指定的运营商不见了-然后尝试过滤源，-意味着可能允许丢掉该运营商的数据，从别的数据源代替。
                                session2s = SessionDictionary.Where(x => x.Value.CurrentServerGroup.SupportedMarkets.FirstOrDefault(y => y.IsMatchMainMarketName(searchID)) != null).Select(x => x.Value);
                            }
                            else if (searchID.Length>=3)
                            {
                                // The fallback compares the first three characters of the market
                                // string with each supported market's whole string, so "ABCD"
                                // looks for a market equal to "ABC".
                                var shortKey = searchID.Substring(0, 3);
                                session2s = SessionDictionary.Where(x => x.Value.CurrentServerGroup.SupportedMarkets.Any(y => y.ToString()==shortKey )).Select(x => x.Value);
                            }
                        }

                        if (session2s.Any())
                        {
                            session = session2s.First();
                        }
                        else
                        {
                            Logger.Info(string.Format("无法定位到数据源HD:{0} ", request));

                        }
                }
                else if(parms.TryGetValue("MarketID", out var marketID))
                {
                    // MarketID must equal one whole comma-separated tag of a dictionary key.
                    session2s = SessionDictionary.Where(x => x.Key.Split(',').Contains(marketID)).Select(x => x.Value);
                    if (session2s.Any())
                    {
                        session = session2s.First();
                    }
                }
                else
                {
                    Logger.Info(string.Format("无法定位到数据源HD:{0} ", request));
                }
            }
            catch (Exception er)
            {
                // Only the message is logged; the caller gets whichever session was assigned
                // before the failure.
                Logger.Error("ApiGate发生错误"+  er.Message);
            }

            return session;


        }

  
    }
}
