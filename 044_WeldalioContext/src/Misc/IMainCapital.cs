namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 主力资金功能接口
    /// </summary>
    public interface IMainCapital : IWeldalioInterface
    {
        /// <summary>
        /// 打开购买窗口
        /// </summary>
        void ShowPurchaseWindow(bool isXuFei = false);

        /// <summary>
        /// Opens the feature window, as opposed to the purchase or renewal window above.
        /// </summary>
        void ShowFunctionWindow();
    }
}
