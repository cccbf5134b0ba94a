namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 可同步接口
    /// </summary>
    public interface IGroupable
    {
        /// <summary>
        /// 使用的CastGroup。
        /// 请注意，当没有分组的时候，Getter是返回null的。
        /// </summary>
        WidgetGroup CastGroup { set; get; }
    }
}
