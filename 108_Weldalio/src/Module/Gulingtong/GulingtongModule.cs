/*
 * Runs once after the first login to start an external glt.exe process, passing it the main window
 * handle, a per-account folder and login details from the current token. Nothing happens until the
 * main window has loaded and a three-second timer has fired. CreateWidget returns null, so the
 * module has no view of its own. show_glt builds an XML notification holding a URL made from a
 * security's code and the current timestamp.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel.Composition;
using System.Windows.Interop;
using Weldalio.Core;
using static Weldalio.Sdk.CopyData;
using Misc = Weldalio.Sdk.Misc;
using static Weldalio.Sdk.NewProtocol;
using System.Windows.Threading;
using System.Xml;

namespace Module.Gulingtong
{
    [Export(typeof(ViewableModule))]
    public class GulingtongModule : ViewableModule
    {
        [DllImport("user32", EntryPoint = "SendMessageTimeout")]
        public static extern int SendMessageTimeoutA(int hwnd, int MSG,
           int wParam, int lParam, int fuFlags, int uTimeout, ref int lpdwResult);

        /// <summary>
        /// This acts as a one-shot delay, because the Tick handler stops the timer before doing
        /// anything else.
        /// </summary>
        private DispatcherTimer m_timer_run_glt = new DispatcherTimer();

        public GulingtongModule()
        {
            // The launch waits for login, so the token read in the Tick handler belongs to a
            // signed-in session.
            NewProtocol.DataCenter.Onlined += on_logined;
            m_timer_run_glt.Interval = new TimeSpan(0, 0, 0, 3);
        }

        public override ModuleKey key => InternalKeys.Gulingtong;

        public override Widget CreateWidget()
        {
            return null;
        }

        void on_logined()
        {
            // Unsubscribing first keeps any later Onlined events from adding more Loaded handlers.
            NewProtocol.DataCenter.Onlined -= on_logined;
            Application.Current.MainWindow.Loaded += (sender1, e1) =>
            {
                // Stopping before starting makes the 3 s countdown begin when the window has
                // loaded.
                m_timer_run_glt.Stop();
                m_timer_run_glt.Start();
                m_timer_run_glt.Tick += (sender_timer, e_timer) =>
                {
                    m_timer_run_glt.Stop();
                    if (CurrentToken.IsGuest)
                    {
                        return;
                    }
                    var window = Application.Current.MainWindow;
                    if (window == null)
                    {
                        return;
                    }
                    var token = CurrentToken;
                    var account = token.Info.Account;
                    string msgCode;
                    // A missing "msgcode" entry, or an empty account, msgcode or user ID below,
                    // cancels the launch without a message.
                    if (!token.AuthPassport.PassportValueDictionary.TryGetValue("msgcode", out msgCode))
                    {
                        return;
                    }
                    var userID = token.Info.UserID;
                    if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(msgCode) || string.IsNullOrEmpty(userID))
                    {
                        return;
                    }
                    var intPtr = new WindowInteropHelper(window).Handle;

                    var account2 = CurrentToken.Info.Account;
                    var backuppath = $"{AppDomain.CurrentDomain.BaseDirectory}users\\{account2}\\";
                    // The handle is formatted as uppercase hex with no prefix, so a handle of 6699
                    // becomes "1A2B".
                    var hwndInt = intPtr.ToInt32();

                    // The arguments are the hex handle, the quoted backup folder, and then -A
                    // followed by one single-quoted block of Key=Value lines joined by CRLF.
                    var gltArg = $"{hwndInt:X} \"{backuppath}\" -A 'UID=GLT\r\nCommand=NormalCall\r\nCodeList=\r\nMsgCode={msgCode}\r\nUserName={account}\r\nIsFinance=0\r\nuserid={userID}\r\n'";
                    var gltPath = Misc.application.current_path() + @"modules\glt_client\glt.exe";
                    try
                    {
                        // If the process fails to start, the error is swallowed and nothing is
                        // retried.
                        Process.Start(gltPath, gltArg);
                    }
                    catch (Exception)
                    {
                    }
                };
            };
        }

        public void show_glt(Security security)
        {
            // Guests get a message box and no XML is built.
            if (CurrentToken.IsGuest)
            {                
                MessageBox.Show("游客不能看股灵通");
                return;
            }
            var xmlDoc = new XmlDocument();
            var xmlRoot = xmlDoc.CreateElement("msg_notify");
            xmlDoc.AppendChild(xmlRoot);
            var xmlNode = xmlDoc.CreateElement("msg_node");
            var s_url = @"http://t.10jqka.com.cn/group/theory/stock/?code={0}&time={1}&ts=1&size=780*640";
            // The URL template is filled with the security code and the current time as a
            // timestamp, then stored in the val attribute of one msg_node under the msg_notify
            // root.
            var url = string.Format(s_url, security.Code.ToString(), Misc.converter.to_timestamp(DateTime.Now));
            xmlNode.SetAttribute("val", url);
            xmlRoot.AppendChild(xmlNode);
            var xmlstr = xmlDoc.InnerXml;
            COPYDATASTRUCT_C_SHARP cds = new COPYDATASTRUCT_C_SHARP();
            cds.dwData = (uint)65744;
            cds.cbData = (uint)xmlstr.Length;
            cds.lpData = xmlstr;
            IntPtr ptrCopyData = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, ptrCopyData, false);
            Marshal.DestroyStructure(ptrCopyData, typeof(COPYDATASTRUCT_C_SHARP));
            Marshal.FreeCoTaskMem(ptrCopyData);
        }
    }
}
