/*
 * Registered under the agent chat room change key, this strategy takes the message's data property
 * as text and deserializes it into AgentChatRoomDataChangeData. Exceptions are logged and reported
 * as false, and a null deserialization result also counts as failure, so nothing is published for
 * it.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;


namespace Weldalio.PPC
{
    [Parser(BusinessKeyDefine.AgentChatRoomDataChange)]
    class AgentChatRoomDataChangeParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // GetProperty throws when data is missing or the message is not an object; the
                // catch logs that and returns false.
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
                result = JsonSerializer.Deserialize<AgentChatRoomDataChangeData>(dataStr);
                // Deserializing the literal null yields null, which this check rejects; empty or
                // malformed text throws instead and is handled below.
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
            return ParseDataAndPublish<AgentChatRoomDataChangeData>(jsonElement, aggragetor);
        }
    }
}
