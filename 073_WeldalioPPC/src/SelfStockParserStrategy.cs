/*
 * Handles self-stock list change notices, read as SchemeModifiedNotifyInfo. A notice is dropped
 * when it comes from this device or when its version is not newer than the channel's
 * SelfStockVersion, so only later versions from other clients are published. SelfStockVersion is
 * only read here.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;


namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.SelfStockModifyNotify)]
    class SelfStockParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // A missing data property throws and is logged as a failure.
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
                var ssni = JsonSerializer.Deserialize<SchemeModifiedNotifyInfo>(dataStr);
                // If the data text is the literal null, reading ClientId throws and the catch
                // returns false.
                if (PersonalizedPushChannel.Instance.InitInfo.DeviceID == ssni.ClientId)
                {
                    return false;
                }

                // For example, with SelfStockVersion 5 a notice with ver 5 is dropped and one with
                // ver 6 passes.
                if (ssni.Ver <= PersonalizedPushChannel.Instance.SelfStockVersion) return false;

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
