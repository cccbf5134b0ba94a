using Weldalio.Sdk.WebIntegration;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class FinancingPage
    {
        /// <summary>
        /// The dispatchers the financing page's browser is made with, which the page and its edition
        /// subclasses read: those of the client's other full-page browsers (the
        /// community pages).
        /// </summary>
        protected virtual DispatchType[] DispatchTypeArray => new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external };
    }
}
