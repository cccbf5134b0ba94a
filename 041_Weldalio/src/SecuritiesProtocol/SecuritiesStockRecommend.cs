namespace SecuritiesProtocol
{
    /// <summary>
    /// The recommendation heartbeat's data, the type of SelfStockRecommendMng.UpDatas; no file
    /// reads or sets a member of it.
    /// </summary>
    public class SecuritiesStockRecommend
    {
    }
}
