using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Product.Voyager
{
    /// <summary>
    /// The product's web windows that the user centre opens (the level-2 purchase and renewal
    /// pages): the page in the shared web window (WebWindowControl's common window, its default
    /// size) under the given title.
    /// </summary>
    static class WindowsService
    {
        public static void OpenWebWindow(string url, string title)
        {
            WebWindowControl.OpenWebWindow(WebKeys.Common, url, title)?.Show();
        }
    }
}
