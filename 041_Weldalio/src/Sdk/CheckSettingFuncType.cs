namespace Weldalio.Sdk
{
    /// <summary>
    /// 勾选设置功能模块
    /// </summary>
    public enum CheckSettingFuncType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default,
        /// <summary>
        /// 数值勾选设置
        /// </summary>
        NumberCheckSetting,
        /// <summary>
        /// 颜色勾选设置
        /// </summary>
        ColorCheckSetting,
        /// <summary>
        /// 插入文字标记
        /// </summary>
        InsetTextMark = 1 << 2,
        /// <summary>
        /// 取消所有标记
        /// </summary>
        CancleAllMark = 1 << 3,

        /// <summary>
        /// The flag members are 4, 8 and 16, while the first three are 0, 1 and 2; so
        /// ColorCheckSetting (2) and NumberCheckSetting (1) also work as single bits.
        /// </summary>
        MarkManagement = 1 << 4,

        /// <summary>
        /// 063's chart mark menu
        /// </summary>
        Mark = 1 << 5,

        /// <summary>
        /// 108's limit-up ladder's mark menu over its security cells
        /// </summary>
        SecurityPage = 1 << 6,
    }
}
