/*
 * Routes V3 requests to sessions. PickSession reads the request's method and looks up its server
 * tag in RequestTypeV3Dictionary. GetSessionFromTag then resolves that tag against the session
 * dictionary and returns null when nothing fits.
 */
using Weldalio.Core.Protocols.Base;
using System;

namespace Weldalio.Core.Protocols.V3
{
    class DataSessionDispatcherV3 : DataSessionDispatcher<DataRequestV3, DataResponseV3, DataSubscriptionV3,
        DataPushJob, DataSessionV3>
    {
        public DataSessionDispatcherV3() : base()
        {
            this.SessionService = new BinaryPackSessionOperation();
        }

        public DataSessionV3 GetSessionFromTag(String serverTag)
        {
            DataSessionV3 session;

            // 优先尝试直接获取
            if (this.SessionDictionary.TryGetValue(serverTag, out session))
            { 
                return session;
            }

            // 如果连接池中有组合连接，用如下方式寻检
            foreach (var session_item in this.SessionDictionary)
            {
                // Contains is a cheap pre-check; the split then requires a whole comma-separated
                // element to equal the tag. So tag "A" matches key "B,A" but not "AB,C".
                if (session_item.Key.Contains(serverTag) &&
                    Array.Exists(session_item.Key.Split(','), item => item.Equals(serverTag)))
                {
                    return session_item.Value;
                }
            }

            // 只连接了主站
            if (this.SessionDictionary.TryGetValue(String.Empty, out session))
            {
                // Falls back to the session stored under an empty tag, whatever tag was asked for.
                return session;
            }

            return null;
        }

        public override DataSessionV3 PickSession(RequestInfo info)
        {
            var dic = WeldalioHelper.ParseKeyValueString(info.RequestString, true, new char[] { '\n' });
            if (dic.TryGetValue("method", out string method_str))
            {
                if (Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3(method_str), out var typeInfo))
                {
                    return this.GetSessionFromTag(typeInfo.ServerTag);
                }
            }
            // Null when the request has no method or the method is not registered.
            return null;
        }
    }
}
