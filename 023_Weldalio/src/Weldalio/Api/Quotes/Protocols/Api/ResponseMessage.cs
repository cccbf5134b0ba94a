/*
 * Bundles a header and a body, both created with the message, and reports the message bad while
 * the body holds no responses.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Weldalio.Api.Quotes 接口请求返回消息包装
    /// </summary>
    public class ResponseMessage : IResponseMessage
    {
        private readonly IResponseHeader _header = new ResponseHeader();

        public IResponseHeader Header => _header;

        private readonly IResponseBody _body = new ResponseBody();

        public IResponseBody Body => _body;

        public bool IsBad => Body.DataResponses == null || Body.DataResponses.Count == 0;

        /// <summary>
        /// Appending works only because the body's list is a List; were it another IList, the cast
        /// would give null and nothing would be added.
        /// </summary>
        public void AddResponses(IEnumerable<IResponse> responses)
        {
            (Body.DataResponses as List<IResponse>)?.AddRange(responses);
        }

        public void ForEach(Action<IResponse> action)
        {
            foreach (var respone in Body.DataResponses)
            {
                action?.Invoke(respone);
            }
        }
    }
}
