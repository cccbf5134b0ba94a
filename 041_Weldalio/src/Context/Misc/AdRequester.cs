namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    /// <summary>
    /// Thin adapter over the Sdk promotional and payment link requester; every member forwards
    /// unchanged.
    /// </summary>
    class AdRequester : Util.Singleton<AdRequester>, IAdRequester
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        public string GetL2Url() => Sdk.AdRequester.GetInstance().get_l2_url();

        /// <summary>
        /// The function argument is passed through as given to select the payment link.
        /// </summary>
        public string GetUrlToPay(string function) => Sdk.AdRequester.GetInstance().get_url_to_pay(function);

        public System.Threading.Tasks.Task InitAdLink()
        {
            return Sdk.AdRequester.GetInstance().InitAdLink();
        }

        public System.Threading.Tasks.Task InitQuitData()
        {
            return Sdk.AdRequester.GetInstance().InitQuitData();
        }

        public System.Threading.Tasks.Task RefreshControlAccess()
        {
            return Sdk.AdRequester.GetInstance().RefreshControlAccess();
        }

        public void ShowOpenAccountWindow()
        {
            Sdk.AdRequester.ShowOpenAccountWindow();
        }

        /// <summary>
        /// Returns the Sdk-created window, so the caller can keep or close it.
        /// </summary>
        public System.Windows.Window ShowOperationWindow(string key, string url, bool bFixedTitle = false)
        {
            return Sdk.AdRequester.show_operation_window(key, url, bFixedTitle);
        }
    }
}
