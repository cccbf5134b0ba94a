/*
 * Pairs a ResponseHeader with a ResponseBody and works on the body's list of IResponse items.
 * AddResponses appends to that list and ForEach visits it. IsBad is true while the list is null or
 * empty, so a new message counts as bad until at least one response is added.
 */
using System;
using System.Collections.Generic;

using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// 每个服务器的统一格式自定义实现，可以自定义当前服务器的响应格式
    /// </summary>
    public class ResponseMessage : IResponseMessage
    {
        /// <summary>
        /// 获取一个值，指示响应正确与否，表示请求的所有服务是否为正常响应
        /// </summary>
        public bool IsBad => Body.DataResponses == null || Body.DataResponses.Count == 0;

        /// <summary>
        /// 添加响应集合
        /// </summary>
        /// <param name="responses"></param>
        public void AddResponses(IEnumerable<IResponse> responses)
        {
            // Responses are added only when the body's list is a List<IResponse>, which holds for
            // the default ResponseBody; any other IList is left unchanged.
            if (Body.DataResponses is List<IResponse> resp)
            {
                resp.AddRange(responses);
            }
        }

        /// <summary>
        /// 遍历子节点
        /// </summary>
        /// <param name="action"></param>
        public void ForEach(Action<IResponse> action)
        {
            foreach (var response in Body.DataResponses)
            {
                // A null action is skipped for every item rather than failing.
                action?.Invoke(response);
            }
        }
        /// <summary>
        /// 获取响应的头部信息
        /// </summary>
        public IResponseHeader Header { get; } = new ResponseHeader();

        /// <summary>
        /// 获取响应的主体内容，包含实际的业务数据
        /// </summary>
        public IResponseBody Body { get; } = new ResponseBody();
    }
}
