/*
 * Order-by-order reply: an ErrorCode plus a concrete List of reply rows.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface IOrderReplyData : IReplyData
    {
        /// <summary>
        /// 错误码
        /// </summary>
        int ErrorCode { get; set; }

        List<IOrderReplyItem> Data { get; set; }
    }
}
