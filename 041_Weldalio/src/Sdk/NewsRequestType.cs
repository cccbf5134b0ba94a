namespace Weldalio.Sdk
{
    /// <summary>
    /// Kind of news request, used to choose the offset handling.
    /// </summary>
    public enum NewsRequestType
    {
        FirstRequest,//首次请求
        Update,//下拉刷新
        PageTurn,//上拉加载
        // The news box's and report widget's names: the newest page is a refresh, the
        // next page a page turn; a timer refresh keeps what the list holds (Earliest), and the
        // report list pages with its offset.
        Latest = Update,
        More = PageTurn,
        Earliest = 3,
        ReportData = 4,
    }
}
