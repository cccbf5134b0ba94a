/*
 * Registered under the top/bottom signal key, this strategy reads the message's data property as
 * text and deserializes it into AiTopBottomData. Any exception is logged and returned as false;
 * otherwise it returns true whenever deserialization does not throw.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;


namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.WeldalioAiTopBottomKey)]
    class AiTopBottomParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // Missing data, or a message that is not a JSON object, throws here and ends in
                // the catch.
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
                // The model's setters compute RealTime and IsTop during this call, so the result
                // is complete when it is returned.
                result = JsonSerializer.Deserialize<AiTopBottomData>(dataStr);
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
            return ParseDataAndPublish<AiTopBottomData>(jsonElement, aggragetor);
        }
    }
}
