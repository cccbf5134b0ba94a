/*
 * Reads a version-2 response into code-status data. Parse first adds one CodeStatusInfo, tagged
 * with the response's requested security, to the holder's list. It then fills that entry from the
 * body, read as newline-separated key=value lines, so an empty body still leaves a record with
 * only the security set.
 */
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.CodeStatus
{
    internal class CodeStatusParserOperationV2 : ICodeStatusParser
    {
        public ICodeStatusReplyData CreateReplyData()
        {
            return new CodeStatusReplyData();
        }

        public void Parse(IResponse response, ICodeStatusReplyData? data)
        {
            // data must also implement ICodeStatusInfosHolder, or the cast further down throws.
            if (response.IsBad || data == null)
            {
                return;
            }
            var weldalioResponse = (response as DataResponseV2);
            if (weldalioResponse == null)
            {
                return;
            }

            CodeStatusInfo info = new CodeStatusInfo
            {
                Security = weldalioResponse.requestSecurity
            };
            ((ICodeStatusInfosHolder)data).CodeStatusList.Add(info);

            var str = weldalioResponse.AsString();
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            var lines = str.Split('\n');
            foreach (var line in lines)
            {
                // Lines with no '=' or with more than one are skipped; "a=b=c", for example,
                // splits into three parts.
                var kv = line.Split('=');
                if (kv.Length == 2)
                {
                    if (kv[0] == "tradedate")
                    {
                        // A non-numeric tradedate leaves TradeDate as it was.
                        if (int.TryParse(kv[1], out var t))
                        {
                            info.TradeDate = t;
                        }

                    }
                    else
                    {
                        // Every other key goes into Extra, and a repeated key keeps the value from
                        // its last line.
                        info.Extra[kv[0]] = kv[1];
                    }
                }
            }
        }
    }
}
