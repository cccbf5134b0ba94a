namespace Weldalio.Context
{
    /// <summary>
    /// 页面命令基本接口
    /// </summary>
    public interface IPageCommand : IWeldalioInterface
    {
        /// <summary>
        /// 获取主屏幕接口
        /// </summary>
        IPageScreen MainScreen { get; }

        /// <summary>
        /// 根据屏屏幕名称获取屏幕对象
        /// </summary>
        IPageScreen GetScreen(string screenName);


        /// <summary>
        /// 跳转到其它页面
        /// </summary>
        /// <param name="targetScreen">目标窗口</param>
        /// <param name="location">目标位置</param>
        void GoToPage(IPageScreen targetScreen, PageLocation location);
    }
}
