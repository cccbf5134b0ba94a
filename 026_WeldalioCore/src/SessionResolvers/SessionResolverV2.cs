/*
 * Chooses the data session for a version-2 request text by reading its request-type field and
 * looking that type up in the version-2 type table. For types served by the live server tag, a
 * session matches when its server group supports the request's parent market. Other types match a
 * session whose key lists the server tag among comma-separated tags. When the type field is
 * absent, unknown or unmatched, the session stored under the empty key is returned, which is null
 * if none is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace SessionResolvers
{
	internal class SessionResolverV2 : SessionResolverBase<DataRequestV2, DataResponseV2, DataSubscriptionV2, DataPushJob, DataSessionV2>
	{
		public override DataSessionV2 ResolveSession(string text)
		{
			DataSessionV2 session;
			// The default is fetched first so every fallback path below can return it.
			DataSessions.TryGetValue(string.Empty, out session);
			Dictionary<string, string> kv = WeldalioHelper.RetrieveWeldalio2KeyValue(text);
			string requestType;
			if (!kv.TryGetValue(DataReqConsts.RequestType, out requestType))
				return session;
			RequestTypeV2 matchingReqType = new(Convert.ToUInt32(requestType));
			RequestTypeV2Info reqTypeInfo;
			if (Constants.RequestTypeV2Dictionary.TryGetValue(matchingReqType, out reqTypeInfo))
			{
				IEnumerable<DataSessionV2> availableSessions = null;
				if (reqTypeInfo.ServerTag == MainMarketDataSession.LiveServerTag)
				{
					string marketText;
					kv.TryGetValue(MainMarketDataSession.DataRequestMarketFamily, out marketText);
					var market = Market.Parse(marketText);
					var parentMarket = market.ParentMarket;
					// A market-family code such as a sub-market is reduced to its parent, so
					// sessions registered for the parent market also serve its children.
					availableSessions = from dataSessions in DataSessions
										where dataSessions.Value.CurrentServerGroup.SupportedMarkets.Contains(parentMarket)
										select dataSessions.Value;
				}
				else
					availableSessions = (from dataSessions in DataSessions
										 where dataSessions.Key.Split(',').Contains(reqTypeInfo.ServerTag)
										 select dataSessions.Value);
				// The first match in the dictionary's enumeration wins.
				if (availableSessions.Any())
					return availableSessions.First();
				else
					return session;
			}
			return session;
		}

		public IEnumerable<DataSessionV2> GetSessions()
		{
			return from dataSessions in DataSessions select dataSessions.Value;
		}
	}
}
