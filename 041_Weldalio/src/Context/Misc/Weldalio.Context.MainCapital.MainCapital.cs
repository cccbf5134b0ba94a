/*
 * Forwards function-window and purchase-window requests to the SDK's static MainCapital, with
 * isXuFei defaulting to false.
 */
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IMainCapital))]
    class MainCapital : Singleton<MainCapital>, IMainCapital
    {
        public void ShowFunctionWindow()
        {
            Sdk.MainCapital.ShowFunctionWindow();
        }

        public void ShowPurchaseWindow(bool isXuFei = false)
        {
            Sdk.MainCapital.ShowPurchaseWindow(isXuFei);
        }
    }
}
