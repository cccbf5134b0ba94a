namespace Weldalio.UI
{
    /// <summary>
    /// 提供激活与纵置行情事件接口，供提供行情的控件使用
    /// </summary>
    public interface IActivatable
    {
        /// <summary>
        /// 开始数据的提供
        /// </summary>
        void StartDataFeed();
        /// <summary>
        /// 停止数据的提供
        /// </summary>
        void StopDataFeed();
        /// <summary>
        /// 重启数据的提供
        /// </summary>
        void RestartDataFeed();
        /// <summary>
        /// 市场选择变更的事件
        /// </summary>
        /// <param name="market"></param>
        void MarketChanged(string market);
    }
}
