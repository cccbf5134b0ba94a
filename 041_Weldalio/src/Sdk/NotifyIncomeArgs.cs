namespace Weldalio.Sdk
{
    /// <summary>
    /// 进入消息时的事件参数
    /// </summary>
    public struct NotifyIncomeArgs
    {
        /// <summary>
        /// 数据
        /// </summary>
        public NotifyData data;

        /// <summary>
        /// 是否弹出显示
        /// </summary>
        public bool IsPopu;
    }
}
