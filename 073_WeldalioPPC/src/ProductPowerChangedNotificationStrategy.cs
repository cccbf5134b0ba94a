/*
 * Parses product power change pushes, whose data holds a protocol property containing a JSON
 * string; that string is deserialized into ProductPowerChangedData. Two encodings are unwrapped in
 * turn: the data text is parsed as a document, then the protocol string is parsed again. Any
 * failure is logged and reported as false.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;



namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.ZenletorProductPowerChanged)]
    class ProductPowerChangedNotificationStrategy : BaseStrategy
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
                using JsonDocument document = JsonDocument.Parse(dataStr);
                JsonElement root = document.RootElement;
                // GetString needs protocol to be a JSON string or null; a nested object throws
                // InvalidOperationException, and null then makes Deserialize throw
                // ArgumentNullException.
                string protocol = root.GetProperty("protocol").GetString();
                result = JsonSerializer.Deserialize<ProductPowerChangedData>(protocol);
                // A protocol string of "null" gives a null result, which is reported as false.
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
            return ParseDataAndPublish<ProductPowerChangedData>(jsonElement, aggragetor);
        }
    }
}
