namespace Weldalio.Sdk.Interface
{
    /// <summary>
    /// 小窗口的辅助接口，这个接口
    /// 目的是让小窗口能进一步了解自身的属性。
    /// </summary>
    public interface ISmallWindowConfig
    {
        /// <summary>
        /// 获取或者设置，是否为期货小窗口
        /// </summary>
        bool IsFuturesSmallWindow { set; get; }
    }
}
