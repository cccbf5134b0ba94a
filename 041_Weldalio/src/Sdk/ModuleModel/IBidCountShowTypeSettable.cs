namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 设置页面显示类型
    /// </summary>
    public interface IBidCountShowTypeSettable
    {
        /// <summary>
        /// A null value means no fixed display type.
        /// </summary>
        bid_count_show_type? FixedShowType { get; set; }
    }
}
