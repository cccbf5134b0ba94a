/*
 * Exposes the shared Common.AdRequester to the context layer. The link getters and the three async
 * initialise or refresh calls go to its GetInstance() object, while the two window helpers are
 * static calls on that type.
 */
namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class AdRequester : Util.Singleton<AdRequester>, IAdRequester
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        public string GetL2Url() => global::Weldalio.Common.AdRequester.GetInstance().get_l2_url();

        // The trade-details plug-in's name for the same link.
        public string l2_url => GetL2Url();

        /// <summary>
        /// The function name is passed through unchanged, and the payment link comes back from
        /// get_url_to_pay.
        /// </summary>
        public string GetUrlToPay(string function) => global::Weldalio.Common.AdRequester.GetInstance().get_url_to_pay(function);

        /// <summary>
        /// Returns the Common task itself rather than awaiting it, so the caller observes its
        /// completion and any fault.
        /// </summary>
        public System.Threading.Tasks.Task InitAdLink()
        {
            return global::Weldalio.Common.AdRequester.GetInstance().InitAdLink();
        }

        public System.Threading.Tasks.Task InitQuitData()
        {
            return global::Weldalio.Common.AdRequester.GetInstance().InitQuitData();
        }

        public System.Threading.Tasks.Task RefreshControlAccess()
        {
            return global::Weldalio.Common.AdRequester.GetInstance().RefreshControlAccess();
        }

        public void ShowOpenAccountWindow()
        {
            global::Weldalio.Common.AdRequester.ShowOpenAccountWindow();
        }

        /// <summary>
        /// The Window built by show_operation_window is returned, so the caller holds the instance
        /// that was opened.
        /// </summary>
        public System.Windows.Window ShowOperationWindow(string key, string url, bool bFixedTitle = false)
        {
            return global::Weldalio.Common.AdRequester.show_operation_window(key, url, bFixedTitle);
        }
    }
}
