/*
 * Picks the session that should serve a V2 request string. It parses '&'-separated key/value
 * pairs, looks up the numeric "id" in the V2 request-type table and matches that type's server tag
 * against the registered sessions. Market-tagged types are matched on the markets each session's
 * server group supports, with fallbacks for two-letter names and longer codes. Whenever no id,
 * known type, market or matching session is found, the session stored under the empty key is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	/// <summary>
	/// 存取DataSession对象(在 Connected 状态时)。
	/// </summary>
	class DataSessionDispatcherV2 : DataSessionDispatcher<DataRequestV2, DataResponseV2, DataSubscriptionV2, DataPushJob, DataSessionV2>
	{
		public override DataSessionV2 PickSession(string request_string)
		{
			DataSessionV2 defaultsession;
			// The default session lives under the empty-string key; if none is registered, the out
			// value is null, and null is what the fallbacks return.
			SessionDictionary.TryGetValue(string.Empty, out defaultsession);
			var para = WeldalioHelper.ParseKeyValueString(request_string, true, '&');

			string id_str;
			if (para.TryGetValue("id", out id_str))
			{
				// Convert.ToUInt32 throws on a non-numeric id instead of falling back to the
				// default session.
				var id = new RequestTypeV2(Convert.ToUInt32(id_str));
				RequestTypeV2Info info;
				if (Constants.RequestTypeV2Dictionary.TryGetValue(id, out info))
				{
					// 支持该协议的Sessions
					IEnumerable<DataSessionV2> sessions = null;

					if (info.ServerTag == "market_ids")
					{
						string market_string;
						if (!para.TryGetValue("market", out market_string))
							return defaultsession;
						var market = Market.Parse(market_string);
						var parent_market = market.ParentMarket;

						// Matching uses the parent market, so a sub-market request goes to the
						// session whose server group lists its parent.
						sessions = SessionDictionary.Where(kv => kv.Value.CurrentServerGroup.SupportedMarkets.Contains(parent_market)).Select(kv => kv.Value);
						if (!sessions.Any()) // 市场不属于管理范围
						{
							if (market_string.Length == 2)//外盘市场特殊处理(Market.parse返回OtherMarket)， 按市场主要名称进行查询
							{
								sessions = SessionDictionary.Where(kv => kv.Value.CurrentServerGroup.SupportedMarkets.FirstOrDefault(ma => ma.IsMatchMainMarketName(market_string)) != null).Select(kv => kv.Value);
							}
							else
							{
								if (market_string.Length > 3) //市场测试代号特殊处理(Market.parse返回空)， 按 父市场代码截取后 进行查询
								{
									// For example, "ABCD1" is cut to "ABC" and compared with each
									// supported market's string form.
									var parentMarketCode = market_string.Substring(0, 3);
									sessions = SessionDictionary.Where(kv => kv.Value.CurrentServerGroup.SupportedMarkets.Any(p => p.ToString() == parentMarketCode)).Select(kv => kv.Value);
								}
							}
						}
					}
					else
					{
						// A key can hold several comma-separated tags, so key "a,b" serves tag
						// "b"; splitting avoids partial-string matches.
						sessions = SessionDictionary.Where(kv => kv.Key.Split(',').Contains(info.ServerTag)).Select(kv => kv.Value);
					}

					// When several sessions match, the first one in dictionary enumeration order
					// wins.
					if (sessions.Any())
						return sessions.First();
					else
						return defaultsession; // 采用默认Session
				}
			}

			return defaultsession;
		}

		public IEnumerable<DataSessionV2> GetAllSessions()
		{
			return SessionDictionary.Select(item => item.Value);
		}
	}
}
