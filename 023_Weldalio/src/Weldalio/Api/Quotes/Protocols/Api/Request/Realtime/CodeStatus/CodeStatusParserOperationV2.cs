/*
 * Handles V2 code-status queries. The dispatcher sends one today-time-info request per security
 * and tags each response with that security. The parser then reads each response as
 * newline-separated key=value text into a CodeStatusInfo. The parser copies the dispatcher's
 * requestSecurity tag into Security, so the two must be used together.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.CodeStatus
{
    internal class CodeStatusParserOperationV2 : Weldalio.Core.Interfaces.Parser.ICodeStatusParser
    {
        public ICodeStatusReplyData CreateReplyData()
        {
            return new CodeStatusReplyData();
        }

        public void Parse(IResponse response, ICodeStatusReplyData data)
        {
            // A bad response or a missing reply container adds nothing to the list.
            if (response.IsBad || data == null)
                return;

            if (response is DataResponseV2 dataResponse)
            {
                var statusInfo = new CodeStatusInfo()
                {
                    Security = dataResponse.requestSecurity,
                };
                // The entry is added before the body is read, so a security whose response text is
                // empty still appears in the list with only Security filled.
                data.CodeStatusList.Add(statusInfo);

                var result = dataResponse.AsString();
                if (!string.IsNullOrEmpty(result))
                {
                    var parts = result.Split('\n');
                    foreach (var part in parts)
                    {
                        // Lines that do not split into exactly two pieces are skipped: "a=b=c"
                        // gives three pieces and a blank trailing line gives one.
                        var keyValues = part.Split('=');
                        if (keyValues.Length == 2)
                        {
                            if (keyValues[0] == "tradedate")
                            {
                                // A tradedate value that is not an integer is dropped, not stored
                                // in Extra; "tradedate=20x" leaves TradeDate unchanged.
                                if (int.TryParse(keyValues[1], out var tradeDate))
                                {
                                    statusInfo.TradeDate = tradeDate;
                                }
                            }
                            else
                            {
                                // Every other key goes into Extra, and a repeated key keeps its
                                // last value.
                                statusInfo.Extra[keyValues[0]] = keyValues[1];
                            }
                        }
                    }
                }
            }

            return;
        }
    }

    internal class CodeStatusRequestDispatcherV2 : ICodeStatusRequestDispatcher, IDataDispatcher
    {
        public async System.Threading.Tasks.Task<System.Collections.Generic.IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, ICodeParameters dataModelList)
        {
            var result = new List<IResponseMessage>();
            // Each security gets its own message holding one response, so the results follow the
            // input order one to one.
            foreach (var security in dataModelList.Securities)
            {
                var message = new ResponseMessage();
                // The data center is cast to the concrete DataCenter type that the extension
                // method takes.
                var responses = await DataCenterExtension.RequestTodayTimeInfoV2(dataCenter as DataCenter, security);

                // 当前交易日
                responses.requestSecurity = security;
                message.Body.DataResponses.Add(responses);
                result.Add(message);
            }
            return result;
        }

        public bool IsEnable { get; set; } = true;

        public ICodeStatusParser ParserOperation { get; set; } = new CodeStatusParserOperationV2();

        public Guid OwenerUId { get; set; } = ApiGuids.CodeStatus;

        public string Name { get; set; } = DispatcherDefine.MarketV2;
    }
}
