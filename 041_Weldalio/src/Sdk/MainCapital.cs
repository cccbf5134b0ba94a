using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Stand-in (billing): the main-capital indicator's ("主力密码") purchase and feature pages.
    /// They are the billing service's web pages, opened like MagicWave's; without their
    /// addresses, each call only logs that the page is not available. The indicator stays
    /// behind its right check (AuthTokenExtension.IsMainCapital), which nothing here passes.
    /// </summary>
    public static class MainCapital
    {
        /// <summary>
        /// The purchase page; isXuFei (a renewal) chooses the renewal page.
        /// </summary>
        public static void ShowPurchaseWindow(bool isXuFei = false)
        {
            Logger.Info($"[MainCapital] purchase page (renewal={isXuFei}) is not available here.");
        }

        /// <summary>
        /// The feature page shown to users who hold the right.
        /// </summary>
        public static void ShowFunctionWindow()
        {
            Logger.Info("[MainCapital] feature page is not available here.");
        }
    }
}
