/*
 * Feature entry points: a purchase window with an optional isClickMask flag, a function window and
 * a detail dialog.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 飙风眼功能接口
    /// </summary>
    public interface IMagicWave : IWeldalioInterface
    {
        /// <summary>
        /// 打开购买窗口
        /// </summary>
        void ShowPurchaseWindow(bool isClickMask = false);

        void ShowFunctionWindow();

        void OpenMagicWaveDetailDialog();

    }
}
