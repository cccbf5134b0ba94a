/*
 * Chooses the data session for a version-3 request text, whose attributes are split on newlines,
 * by mapping its request type to a server tag. A session keyed exactly by that tag is preferred,
 * then the empty-key session. Otherwise null.
 */
using System.Collections.Generic;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace SessionResolvers
{
	internal class SessionResolverV3 : SessionResolverBase<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob, DataSessionV3>
	{
		public override DataSessionV3 ResolveSession(string text)
		{
			Dictionary<string, string> kv = WeldalioHelper.RetrieveWeldalio2KeyValue(text, attrDelimiter: '\n');
			string requestType;
			if (kv.TryGetValue(DataReqConsts.RequestType, out requestType))
			{
				RequestTypeV3 matchingReqType = new(requestType);
				RequestTypeV3Info reqTypeInfo;
				if (Constants.RequestTypeV3Dictionary.TryGetValue(matchingReqType, out reqTypeInfo))
				{
					DataSessionV3 session;
					// Unlike version 2, the tag must equal the whole key.
					if (DataSessions.TryGetValue(reqTypeInfo.ServerTag, out session))
						return session;

					DataSessionV3 defaultSession;
					if (DataSessions.TryGetValue(string.Empty, out defaultSession))
						return defaultSession;
				}
			}
			// Missing or unknown request types get no session.
			return null;
		}
	}
}
