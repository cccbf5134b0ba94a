namespace Weldalio.Table
{
    /// <summary>
    /// Decides, for one kind of request trigger, whether a table's request for the securities it now
    /// shows goes ahead: the media holds what the table shows, newRequestInfo what it is about to ask for.
    /// </summary>
    internal interface IRequestStrategy
    {
        bool IsCancelRequest(IMediator media, ListSecuritiesAndTotalCount newRequestInfo);

        bool IsNeedRequestData(IMediator media, ListSecuritiesAndTotalCount newRequestInfo);
    }
}
