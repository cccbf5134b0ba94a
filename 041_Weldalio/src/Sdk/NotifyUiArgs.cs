namespace Weldalio.Sdk
{
    /// <summary>
    /// 通知UI更新的事件参数
    /// </summary>
    public struct NotifyUiArgs
    {
        /// <summary>
        /// ui路径
        /// </summary>
        public string UiPath;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked;
    }
}
