/*
 * Interface exposing a settable CefWinformBrowser named RecommendCefWinform.
 */
namespace Weldalio.Sdk
{
    public interface PageIndex
    {
        Weldalio.Sdk.WebIntegration.CefWinformBrowser RecommendCefWinform { get; set; }
    }
}
