/*
 * Two singleton services pass calls straight to the SDK's static AiTopBottom and MagicWave
 * members, so callers depend only on the IAiTopBottom and IMagicWave interfaces.
 */
using Weldalio.Sdk.AiTopBottom;
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IAiTopBottom))]
    class AiTopBottom : Singleton<AiTopBottom>, IAiTopBottom
    {
        /// <summary>
        /// isFirstBuy defaults to true and is forwarded unchanged.
        /// </summary>
        public void ShowDetailsWindow(bool isFirstBuy=true)
        {
            Sdk.AiTopBottom.AiTopBottom.ShowDetailsWindow(isFirstBuy);
        }
    }

    [WeldalioInterface(typeof(IMagicWave))]
    class MagicWave : Singleton<MagicWave>, IMagicWave
    {
        public void OpenMagicWaveDetailDialog()
        {
            Sdk.MagicWave.OpenMagicWaveDetailDialog();
        }

        public void ShowFunctionWindow()
        {
            Sdk.MagicWave.ShowFunctionWindow();
        }

        /// <summary>
        /// isClickMask defaults to false and is forwarded unchanged.
        /// </summary>
        public void ShowPurchaseWindow(bool isClickMask = false)
        {
           Sdk.MagicWave.ShowPurchaseWindow(isClickMask);
        }
    }
}
