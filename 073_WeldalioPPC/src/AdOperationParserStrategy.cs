/*
 * Registered under the ad change push key, this strategy reads the message's data property as text
 * and deserializes it as a list of AdChangedPush entries wrapped in an AdOperationInfo. An
 * exception in either step is logged and reported as false with a null result, and publishing goes
 * through the base helper.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Collections.Generic;
using System.Text.Json;

using Weldalio.PPC.PushDataModel;

namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.WeldalioAdOperation)]
    class AdOperationParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // A missing data property makes GetProperty throw, which the catch turns into
                // false.
                return ParseData(jsonElement.GetProperty("data").ToString(), out result);
            }
            catch(Exception ex)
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
                // Returns true even when the data text is the JSON literal null, in which case
                // Infos is null and ContainsBarrageKey answers false.
                result = new AdOperationInfo()
                {
                    Infos = JsonSerializer.Deserialize<IList<AdChangedPush>>(dataStr)
                };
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
            return ParseDataAndPublish<AdOperationInfo>(jsonElement, aggragetor);
        }
    }
}
