/*
 * Declares the cross-process contract for intelligent trading. Its events report a linked
 * security, account login, logout and deletion, moves of the main quote window, and requests for
 * new windows. Its methods set the code or price, place or create and navigate CEF windows, and
 * answer account and window requests by request id.
 */
using Flight.Base;
using Weldalio.Core;
using System;
using System.Threading.Tasks;

namespace Weldalio.Sdk.IntelligenceTrade
{

	/// <summary>
	/// 智能交易跨进行通讯接口
	/// </summary>
	public interface IIntelliTradeIPC
    {
        event Action<Security> LinkCode;

        event Action<LoginArg> LoginAccount;

        event Action<LogOutArg> LogoutAccount;

        event Action<LogOutArg> DeleteAccount;

        /// <summary>
        /// 主行情页面大小、Locaction变化
        /// </summary>
        event Action<WindowUpdateArg> HandleWindowUpdate;

        /// <summary>
        /// 创建F10窗口、资讯窗口
        /// </summary>
        event Action<WindowCreateArg> HandleCreateWindow;

        void SetCode(Security security);

        void SetPrice(Security security, double price);

        void UpdateWindowSetting(IntPtr hwnd, double left, double top, double width, double height);

        Task<IntPtr> CreateCefWindow(IntPtr parentHwnd, string url, double left, double top, double width, double height);

        void NavigateCefUrl(IntPtr cefHwnd, string url);

        void OnRtnLoginQuoteAccount(string account, string resultType, string errorMsg);

        void RspNotifyAccount(string requestId, string account, string errorCode, string errorMsg);

        /// <summary>
        /// Answers a window-creation request, matched by requestId, with the new window's handle as
        /// a long.
        /// </summary>
        void RspCreateWindow(string requestId, long winHwnd);

        void NotifyAccount(BrokerAccount brokerAccount);
    }
}
