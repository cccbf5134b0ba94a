namespace Weldalio.Context
{
    /// <summary>
    /// Login and restart lifecycle commands.
    /// </summary>
    public interface ILoginCommand : IWeldalioInterface
    {
        /// <summary>
        /// 告诉框架，该重新显示登录窗口了
        /// </summary>
        /// <returns></returns>
        void ReLogin();

        /// <summary>
        /// 退出登录并关闭程序
        /// </summary>
        void Logout();

        /// <summary>
        /// 退出登录，优雅雷
        /// </summary>
        void Exit();

        /// <summary>
        /// 重启程序，优雅雷
        /// </summary>
        void Restart();
    }
}
