namespace Weldalio.Table.Quotation.Internal.Data.Request
{
    /// <summary>
    /// 默认策略：总是请求
    /// </summary>
    internal class DefaultRequestStrategy : IRequestStrategy
    {
        /// <summary>
        /// 是否需要取消请求
        /// </summary>
        /// <param name="media"></param>
        /// <param name="newRequestInfo"></param>
        /// <returns></returns>
        public bool IsCancelRequest(IMediator media, ListSecuritiesAndTotalCount newRequestInfo)
        {
            // Never cancels, so every trigger mapped here goes ahead.
            return false;
        }

        /// <summary>
        /// 是否需要请求数据
        /// </summary>
        /// <param name="media"></param>
        /// <param name="newRequestInfo"></param>
        /// <returns></returns>
        public bool IsNeedRequestData(IMediator media, ListSecuritiesAndTotalCount newRequestInfo)
        {
            // Always requests, even when the securities are unchanged.
            return true;
        }
    }
}
