/*
 * Handles pop-up messages chosen by push_type 1 rather than by key, since its attribute key is
 * empty. Parsing has two stages: the data text gives a PopUpMessageInfo, then its protocol string
 * is deserialized again into PopUpMsgProtocolInfo.
 */
using Weldalio.PPC.InterfaceRequest;
using System;
using System.Text.Json;


namespace Weldalio.PPC
{
    [Parser("", PushType = 1)]
    class PopUpMsgParserStrategy : BaseStrategy
    {
        public override bool ParseData(JsonElement jsonElement, out IParseData result)
        {
            result = null;
            try
            {
                // A missing data property throws and ends in the catch below.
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
                var info = JsonSerializer.Deserialize<PopUpMessageInfo>(dataStr);

                // A null protocol string makes Deserialize throw ArgumentNullException, and empty
                // text throws JsonException, so the whole message fails; a null info throws here
                // as well.
                info.Protocol = JsonSerializer.Deserialize<PopUpMsgProtocolInfo>(info.StrProtocol);

                result = info;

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
            return ParseDataAndPublish<PopUpMessageInfo>(jsonElement, aggragetor);
        }
    }
}
