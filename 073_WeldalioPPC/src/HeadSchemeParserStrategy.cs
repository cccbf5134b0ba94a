/*
 * Registered under the header scheme change key, this strategy deserializes the data text into
 * SchemeModifiedNotifyInfo and drops notices whose client id equals this device's id, returning
 * false so nothing is published. It reads PersonalizedPushChannel.Instance.InitInfo on every
 * message, so that object must be set up before pushes arrive.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;

using Weldalio.PPC.PushDataModel;

namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.SelfHeaderModifyNotify)]
    class HeadSchemeParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // A missing data property throws and is logged as a failed parse.
                return ParseData(jsonElement.GetProperty("data").ToString(), out result);
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
                return false;
            }
        }
        public override bool ParseData(string dataStr, out IParseData result)
        {
            result = null;
            try
            {
                SchemeModifiedNotifyInfo ssni = JsonSerializer.Deserialize<SchemeModifiedNotifyInfo>(dataStr);
                // Ordinal string comparison of device and client ids. If the data text is the
                // literal null, reading ClientId throws, and the catch reports failure.
                if (PersonalizedPushChannel.Instance.InitInfo.DeviceID == ssni.ClientId)
                {
                    return false;
                }

                // The result is assigned only after the device check, so a dropped notice leaves
                // it null.
                result = ssni;

                return true;
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
                return false;
            }
        }
        public override bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor)
        {
            return ParseDataAndPublish<SchemeModifiedNotifyInfo>(jsonElement, aggragetor);
        }
    }
}
