/*
 * Launches an external client process and sends it stock codes for the main window through one
 * shared instance. before_show_glt_client sends the code at once when the client's window is live;
 * otherwise it starts the executable with the user's credentials and marks a relaunch pending. The
 * client's window handle arrives through set_glt_hwnd, which, if a relaunch is pending, starts a
 * two-second one-shot timer that sends the last requested code. show_glt_client carries the code
 * to that window as XML in a WM_COPYDATA message.
 */
using Weldalio.UI.Controls;
namespace Weldalio.Sdk
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Xml;

    public class GltInstance
    {
        private const string GUEST_TIP_URL = "http://i.stocktalk.example/other/guest/index";
        private static GltInstance instance;
        private bool m_is_re_running_glt;
        private WeldalioWindow m_web_window;

        [DllImport("user32", EntryPoint="SendMessageTimeout")]
        public static extern int SendMessageTimeoutA(int hwnd, int MSG, int wParam, int lParam, int fuFlags, int uTimeout, ref int lpdwResult);
        [DllImport("user32.dll", EntryPoint="IsWindow")]
        public static extern bool IsWindow(IntPtr hWnd);

        public GltInstance()
        {
            // Each Start yields one delayed send of the most recent code, since the Tick handler
            // stops the timer after showing.
            this.m_timer_show_delay.Interval = new TimeSpan(0, 0, 0, 2);
            this.m_timer_show_delay.Tick += delegate (object sender, EventArgs e) {
                BaseDotNetControlInstance.instance.AddCount("WeldalioTimer      show_glt_client");
                this.show_glt_client(this.m_last_show_code);
                this.m_timer_show_delay.Stop();
            };
        }

        public void before_show_glt_client(string code)
        {
            // Stored before the guest check so the delayed show after a relaunch uses the latest
            // code.
            this.m_last_show_code = code;
            if (NewProtocol.CurrentToken.IsGuest)
            {
                return;
            }
            // m_hGltWnd is -1 until set_glt_hwnd reports a handle, so the first request launches
            // the client instead of messaging it.
            if (!IsWindow((IntPtr) this.m_hGltWnd))
            {
                if (this.m_is_re_running_glt)
                {
                    MessageBox.Show("正在重新启动股灵通，请稍后再试！");
                }
                else
                {
                    Window mainWindow = Application.Current.MainWindow;
                    if (mainWindow != null)
                    {
                        string account = NewProtocol.CurrentToken.Info.Account;
                        string str2 = "";
                        try
                        {
                            // If this entry is missing, the exception is swallowed and str2 stays
                            // empty, so the check below skips the launch.
                            str2 = NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["msgcode"];
                        }
                        catch (Exception)
                        {
                        }
                        string userID = NewProtocol.CurrentToken.Info.UserID;
                        if ((!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(str2)) && !string.IsNullOrEmpty(userID))
                        {
                            IntPtr ptr = new WindowInteropHelper(mainWindow).Handle;
                            string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + NewProtocol.CurrentToken.Info.Account + @"\";
                            // The arguments are the main window handle in hex, the per-account
                            // folder, and a quoted block of CRLF-separated key=value lines holding
                            // the message code, account and user ID.
                            string arguments = string.Format("{0:X} \"{1}\" -A 'UID=GLT\r\nCommand=NormalCall\r\nCodeList=\r\nMsgCode={2}\r\nUserName={3}\r\nIsFinance=0\r\nuserid={4}\r\n'", ptr.ToInt32(), path, str2, account, userID);
                            string fileName = Misc.application.current_path() + @"modules\glt_client\glt.exe";
                            try
                            {
                                System.Diagnostics.Process.Start(fileName, arguments);
                            }
                            catch (Exception)
                            {
                                // Returning here leaves the relaunch flag unset, so the next
                                // request tries the launch again.
                                return;
                            }

                            // Set once the launch has started, so later calls show the wait
                            // message until set_glt_hwnd clears it.
                            this.m_is_re_running_glt = true;
                        }
                    }
                }
            }
            else
            {
                this.show_glt_client(code);
            }
        }

        public static GltInstance get_instance()
        {
            if (instance == null)
            {
                instance = new GltInstance();
            }
            return instance;
        }

        public void set_glt_hwnd(int hWnd)
        {
            this.m_hGltWnd = hWnd;
            // Stop then Start restarts the countdown, so the show comes two seconds after the
            // latest valid report; with no pending relaunch the handle is only stored.
            if (((this.m_hGltWnd > 0) && IsWindow((IntPtr) this.m_hGltWnd)) && this.m_is_re_running_glt)
            {
                this.m_timer_show_delay.Stop();
                this.m_timer_show_delay.Start();
                this.m_is_re_running_glt = false;
            }
        }

        public void show_glt_client(string str_code)
        {
            // The XML is a msg_notify root holding one msg_node whose val attribute is the URL
            // with the code and the current Unix seconds.
            XmlDocument document = new XmlDocument();
            XmlElement notifyNode = document.CreateElement("msg_notify");
            document.AppendChild(notifyNode);
            XmlElement msgNode = document.CreateElement("msg_node");
            // 0x7b2 is 1970, so unixSeconds is whole seconds since the Unix epoch; for example,
            // 1,000,000,000 seconds after 1970 gives time=1000000000.
            DateTime time = new DateTime(0x7b2, 1, 1);
            long unixSeconds = (DateTime.UtcNow.Ticks - time.Ticks) / 10000000L;
            string url = string.Format("http://t.stocktalk.example/group/theory/stock/?code={0}&time={1}&ts=1&size=780*640", str_code, unixSeconds);
            msgNode.SetAttribute("val", url);
            notifyNode.AppendChild(msgNode);
            string innerXml = document.InnerXml;
            CopyData.COPYDATASTRUCT_C_SHARP copydatastruct_c_sharp = new CopyData.COPYDATASTRUCT_C_SHARP {
                dwData = 65744,
                cbData = (uint) innerXml.Length,
                lpData = innerXml
            };
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(copydatastruct_c_sharp));
            Marshal.StructureToPtr(copydatastruct_c_sharp, ptr, false);
            IntPtr mainWindowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            int lpdwResult = 0;
            // 0x4a is WM_COPYDATA, wParam names the sender, flag 2 is SMTO_ABORTIFHUNG and the
            // wait is at most 100 ms; the unmanaged copy is freed only after this call returns.
            SendMessageTimeoutA(this.m_hGltWnd, 0x4a, mainWindowHandle.ToInt32(), ptr.ToInt32(), 2, 100, ref lpdwResult);
            // DestroyStructure frees the string marshaled inside the block, so it must run before
            // FreeCoTaskMem releases the block itself.
            Marshal.DestroyStructure(ptr, typeof(CopyData.COPYDATASTRUCT_C_SHARP));
            Marshal.FreeCoTaskMem(ptr);
        }

        private int m_hGltWnd = -1;
        private string m_last_show_code = string.Empty;
        private System.Windows.Threading.DispatcherTimer m_timer_show_delay = new System.Windows.Threading.DispatcherTimer();
        private const int CPYDATA_GLT_DATA_TARNS = 208;
        private const int CPYDATA_GLT_OPER_LGT = 65536;
    }
}
