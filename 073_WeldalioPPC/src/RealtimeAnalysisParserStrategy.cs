/*
 * Registered under the realtime analysis key, this strategy takes the data property as text and
 * deserializes it into RealtimeAnalysisInfo. Exceptions are logged and returned as false, and a
 * null result also counts as failure. The protocol stays as raw text in ProtocolRaw.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;
using Weldalio.PPC.PushDataModel;

namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.WeldalioRealtimeAnalysisKey)]
    class RealtimeAnalysisParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // GetProperty throws when data is missing, and the catch turns that into false.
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
                result = JsonSerializer.Deserialize<RealtimeAnalysisInfo>(dataStr);
                // The literal null deserializes to null and is rejected here; malformed text
                // throws instead.
                return !Object.Equals(result, null);
            }
            catch (Exception ex)
            {
                PersonalizedLogHelper.ExceptionErrorLog(ex);
                return false;
            }
        }
        public override bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor)
        {
            return ParseDataAndPublish<RealtimeAnalysisInfo>(jsonElement, aggragetor);
        }
    }
}
