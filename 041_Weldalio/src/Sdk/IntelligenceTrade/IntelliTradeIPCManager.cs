/*
 * Holds one process-wide IIntelliTradeIPC that can be assigned only once, plus plain argument
 * classes carrying window geometry, window handles and login or logout details.
 */
using System.Windows;
using System.Windows.Forms;

namespace Weldalio.Sdk.IntelligenceTrade
{
    public class IntelliTradeIPCManager
    {
        private static readonly object _lockObj = new object();
        static IIntelliTradeIPC _instance;
        public static IIntelliTradeIPC Instance
        {
            // Reads without locking and returns null until a value has been assigned.
            get => _instance;
            set
            {
                // Once a value is held, later assignments are ignored without notice; assigning
                // null while empty leaves the slot open for a later assignment.
                if (_instance != null)
                {
                    return;
                }
                lock (_lockObj)
                {
                    // Checked again inside the lock so that, of two threads racing to assign, only
                    // the first one's value is kept.
                    if (_instance != null)
                    {
                        return;
                    }
                    _instance = value;
                }
            }
        }
    }

    /// <summary>
    /// 记录各窗口信息
    /// The UI use this to show the real window.
    /// </summary>
    public class WindowCreateArg
    {
        public string Id { get; set; }
        public string WinType { get; set; }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public long ParentHwnd { get; set; }
    }

    public class LogOutArg
    {
        public string Id { get; set; }

        public string CompanyId { get; set; }
        public int CounterId { get; set; }

        public string AccountId { get; set; }
    }

    public class LoginArg
    {
        public string Id { get; set; }

        public string CompanyId { get; set; }
        public int CounterId { get; set; }

        public string AccountId { get; set; }
        public string Password { get; set; }

        public string Pin { get; set; }
    }

    /// <summary>
    /// 记录各窗口信息
    /// The UI use this to show the real window.
    /// </summary>
    public class WindowUpdateArg
    {
        public string Id { get; set; }
        public string Flag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public long WinHwnd { get; set; }
    }
}
