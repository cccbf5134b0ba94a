using Weldalio.Sdk.WebIntegration;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 提供获取cef控件的接口
    /// </summary>
    public interface IGetCefWebControl
    {
        /// <summary>
        /// Returns the embedded browser control.
        /// </summary>
        CefWinformBrowser GetCefWebControl();
    }
}
