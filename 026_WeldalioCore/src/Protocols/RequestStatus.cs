using System;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    ///     请求状态
    /// </summary>
    public class RequestStatus
    {
        /// <summary>
        ///     服务器应答
        /// </summary>
        public DataResponse Response { get; set; }

        /// <summary>
        ///     发送之前请求时间
        /// </summary>
        public DateTime BeforeSendDateTime { get; set; }

        /// <summary>
        ///     发送之后请求时间
        /// </summary>
        public DateTime AfterSendDateTime { get; set; }
    }
}
