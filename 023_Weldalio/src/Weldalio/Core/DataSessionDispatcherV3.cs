/*
 * Chooses the session for a V3 request from the "method" value in newline-separated key/value
 * pairs. It tries an exact server-tag key first, then any key whose comma list contains the tag,
 * and then the empty-key default. Unlike V2, it returns null when nothing matches.
 */
using System.Linq;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	class DataSessionDispatcherV3 : DataSessionDispatcher<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob, DataSessionV3>
	{
		public override DataSessionV3 PickSession(string request_string)
		{
			var para = WeldalioHelper.ParseKeyValueString(request_string, true, '\n');
			string method;
			if (para.TryGetValue("method", out method))
			{
				var id = new RequestTypeV3(method);
				RequestTypeV3Info info;
				if (Constants.RequestTypeV3Dictionary.TryGetValue(id, out info))
				{
					// 支持该协议的Sessions
					DataSessionV3 sessions;
					if (SessionDictionary.TryGetValue(info.ServerTag, out sessions))
						return sessions;
					else
					{
						DataSessionV3 defaultsession;
						foreach (var item in SessionDictionary)
						{
							// Contains is only a quick prefilter; the split check requires a whole
							// tag, so tag "ab" does not match key "abc,d".
							if (item.Key.Contains(info.ServerTag))
							{
								string[] arr = item.Key.Split(',');

								if (arr.Contains(info.ServerTag))
									return item.Value;
							}
						}

						if (SessionDictionary.TryGetValue(string.Empty, out defaultsession)) return defaultsession;// 采用默认Session
					}
				}
			}

			// This is reached when the method is missing or unknown, or when no tag match and no
			// default session exist.
			return null;
		}
	}
}
