/*
 * Routes data requests to V3 sessions by server tag, using the binary-pack session operation set
 * in the constructor. The request overload parses the raw request text, maps its method name to a
 * request-type entry, and passes that entry's ServerTag to the tag overload, which searches the
 * session map.
 */
namespace DataProtocolHandlers
{
    using App.Parsing;
    using Weldalio.Core.Data;
    using Weldalio.Core.Protocols;
    using Weldalio.Core.Protocols.Base;
    using Weldalio.Core.Protocols.V3;
    using System.Linq;
    using System.Collections.Generic;
    using static Weldalio.Core.Data.Constants;

    internal class DataSessionRouter2 : SessionManagerBase<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob, DataSessionV3>
    {
        public DataSessionRouter2()
        {
            this.SetSessionOperation(new BinaryPackSessionOperation());
        }

        /// <summary>
        /// Get Session By Tag
        /// </summary>
        public DataSessionV3 FindSession(string tag)
        {
            // The lookup order is: the exact key, then a key that lists the tag among
            // comma-separated values, then the session under the empty key, and otherwise null.
            if (this.GetSessionMap().TryGetValue(tag, out DataSessionV3 session))
                return session;

            //instid is not desigated， check is contain tag
            foreach (var kv in this.GetSessionMap())
            {
                // The substring test only narrows the candidates. The split check requires a whole
                // element, so tag A matches key A,B but not key AB,C.
                if (kv.Key.Contains(tag))
                {
                    string[] tags = kv.Key.Split(',');
                    if (tags.Contains(tag))
                        return kv.Value;
                }
            }


            if (this.GetSessionMap().TryGetValue(string.Empty, out DataSessionV3 defaultSession))
                return defaultSession;

            return null;
        }

        public override DataSessionV3 FindSession(RequestInfo reqinfo)
        {
            //in this step, should call ParseKeyValueString() for req, because the request has not validate
            Dictionary<string, string> dict = WeldalioHelper.ParseKeyValueString(reqinfo.RequestString, true, new char[] { '\n' });
            // Returns null when the request has no method name or when the method is not a known
            // V3 request type.
            if (dict.TryGetValue(RequestMethodName, out string methodName))
            {
                if (Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3(methodName), out RequestTypeV3Info requestTypeV3Info))
                    return FindSession(requestTypeV3Info.ServerTag);
            }
            return null;
        }
    }
}
