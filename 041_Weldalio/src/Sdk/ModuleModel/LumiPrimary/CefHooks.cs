using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
    /// <summary>
    /// The browser side of the managed mode (a page shell manages this client): whether pages get
    /// the ESC receipt script, and the receipts those pages report. A receipt the page declined
    /// (ESC pressed outside an editable element) hands the escape on to the shell, as the native
    /// ESC key does, so a focused page cannot keep the user from going back.
    /// </summary>
    public static class CefHooks
    {
        /// <summary>True while the shell manages this client; the stand-alone child process is not.</summary>
        public static bool IsManagedPrimary => NavigationHooks.IsManaged;

        /// <summary>
        /// Logs the page's receipt under the navigation generation it came in; a declined one is sent
        /// to the shell as an escape. The task answers whether an escape was sent.
        /// </summary>
        public static Task<bool> RecordEscReceipt(string navigationGeneration, int receiptSequence, long capturedAtMs, bool declined)
        {
            Logger.Info($"[esc-receipt] generation={navigationGeneration} sequence={receiptSequence} capturedAt={capturedAtMs} declined={declined}");
            if (!declined)
            {
                return Task.FromResult(false);
            }
            return NavigationHooks.SendEscapeAsync();
        }
    }
}
