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
    }
}
