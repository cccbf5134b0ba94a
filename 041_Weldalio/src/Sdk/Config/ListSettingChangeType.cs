namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// Which list colour setting changed, so listeners can refresh only the affected part.
    /// </summary>
    public enum ListSettingChangeType
    {
        /// <summary>
        /// 颜色比较方式发生变化
        /// </summary>
        CompareValue = 0,

        /// <summary>
        /// 颜色标记发生变化
        /// </summary>
        Color = 1,

        /// <summary>
        /// 复选框显示发生变化
        /// </summary>
        Checked = 2,
    }
}
