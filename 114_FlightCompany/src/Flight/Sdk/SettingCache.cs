namespace Flight.Sdk
{
    /// <summary>
    /// 交易提示设置
    /// </summary>
    public class SettingCache
    {
        public static SettingCache Instance { get; } = new SettingCache();

        /// <summary>成功时是否弹出提示窗</summary>
        public bool SuccessWindowTip { get; set; } = true;
    }
}
