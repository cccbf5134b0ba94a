/*
 * Declares the operations the SDK asks of the browser host: opening windows, sending string
 * buffers and security changes, and reporting closure.
 */
using Cef;
using Weldalio.Core;
using System;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    public interface IBrowserService
    {
        Action BrowserClosed { get; set; }

        void OpenTrade();

        void OpenSSLManager();

        Task OpenQuickTrade(Security security, uint fieldId, bool isBuy);

        void NotifyCEF(string buffer);

        void OpenVerifyWindow(string message, Func<string, Task> beginVerify, Func<Task> sendVerifyCode);

		void SecurityChangedNotifyCEF(Security security);
    }

    /// <summary>
    /// Members take implicit values 0 to 6 in declaration order.
    /// </summary>
    public enum TransferDataType
    {
		None,
		Auth,
		Closed,
		Language,
		Record,
		user_info,
		qs_repwd
    }
}
