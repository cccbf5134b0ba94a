/*
 * Registered under the drawn-line sync key, this strategy reads the data property as text and
 * deserializes it into DrawlinePushDataModel. Exceptions from either step are logged and turned
 * into false with a null result; publishing uses the base helper with that model type.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;


namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.WeldalioDrawLineCloudSync)]
    class DrawLineCloudSyncParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // GetProperty throws for a missing data property, so such messages fail here and
                // are logged.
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
                // No filtering or null check follows: any text that deserializes without throwing
                // is accepted.
                result = JsonSerializer.Deserialize<DrawlinePushDataModel>(dataStr);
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
            return ParseDataAndPublish<DrawlinePushDataModel>(jsonElement, aggragetor);
        }
    }
}
