namespace SecuritiesProtocol
{
    /// <summary>
    /// The self-stock recommendation's heartbeat data, the type of <c>SelfStockRecommendMng.UpDatas</c>. Held by no
    /// file and no file reads a member of it (its message format was not shipped), so it carries none.
    /// </summary>
    public class SecuritiesStockRecommend
    {
    }
}
