using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using Weldalio.UI.Theming;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The commands the quotes client gives the order client (xiadan.exe in the transaction folder
    /// beside the install's folder, as the updater lays it out): starting it with a command line,
    /// and XML messages to its window by WM_COPYDATA. A message for a window that is not there is
    /// queued in <see cref="trader_instance.m_list_xiadan_queue"/>, which the window's arrival
    /// ("Inside_Msg" entries) and its login (the others) hand on.
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>The running commands; a product with commands of its own (the B2B editions') puts them in at its start.</summary>
        public static trade_commands instance { get; set; } = new trade_commands();

        /// <summary>Win32 ShowWindow: restores a minimised window.</summary>
        private const int SW_RESTORE = 9;

        /// <summary>The order client's program.</summary>
        public static string XiadanPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "transaction", "xiadan.exe");

        /// <summary>
        /// The order client's command line: the non-empty parameters, then the switches (such as
        /// "-sc 600") and what follows them, separated by spaces.
        /// </summary>
        public string MakeXiadanCmd(string[] parameters, string switches, string extra = "")
        {
            var parts = (parameters ?? new string[0]).Concat(new[] { switches, extra });
            return string.Join(" ", parts.Where(part => !string.IsNullOrEmpty(part)));
        }

        /// <summary>
        /// Brings the running order client's window up; with none running, starts the client with
        /// the parameter and switches on its command line.
        /// </summary>
        public void call_xia_dan(string parameter, string switches, string extra)
        {
            var handle = trader_instance.get_instance().handle_xiadan;
            if (handle > 0 && WinApi.IsWindow((IntPtr)handle))
            {
                WinApi.ShowWindow((IntPtr)handle, SW_RESTORE);
                return;
            }
            StartXiadan(MakeXiadanCmd(new[] { parameter }, switches, extra));
        }

        /// <summary>
        /// The new-share subscription (申购) of the order client: its window brought up, or the client
        /// started with the button's parameter and switches, as call_xia_dan does.
        /// </summary>
        public void RentetiaGuShengGou(string parameter, string switches, string extra = "")
        {
            call_xia_dan(parameter, switches, extra);
        }

        /// <summary>
        /// The add-account flow: accounts are added in the order client, so its window is brought up,
        /// or the client started.
        /// </summary>
        public void AddAccount()
        {
            DoShowXiadan();
        }

        /// <summary>Brings the order window up, or starts the client with no command line.</summary>
        public void DoShowXiadan()
        {
            call_xia_dan(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// The buy/sell-point login (the chart's "登录交易"): the order client is brought up, or started, for the
        /// user to log in; the security's points are drawn once trading is logged in.
        /// </summary>
        public void DoBSTShowXiadan(Weldalio.Core.Security security) => DoShowXiadan();

        /// <summary>Brings the order window up, or starts the client with the command line made by <see cref="MakeXiadanCmd"/>.</summary>
        public void call_xia_dan2(string command)
        {
            call_xia_dan(string.Empty, command, string.Empty);
        }

        /// <summary>Starts the order client ahead of use when none runs; a running one is left as it is.</summary>
        public void call_preLoad_xia_dan(string parameter, string command, string extra)
        {
            var handle = trader_instance.get_instance().handle_xiadan;
            if (handle > 0 && WinApi.IsWindow((IntPtr)handle))
            {
                return;
            }
            StartXiadan(MakeXiadanCmd(new[] { parameter }, command, extra));
        }

        /// <summary>Starts the order client; false (and a log line) when it is not installed or does not start.</summary>
        private static bool StartXiadan(string arguments)
        {
            var path = Path.GetFullPath(XiadanPath);
            if (!File.Exists(path))
            {
                Logger.Error("order client not found: " + path);
                return false;
            }
            try
            {
                Process.Start(new ProcessStartInfo(path, arguments) { WorkingDirectory = Path.GetDirectoryName(path), UseShellExecute = false });
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("order client did not start: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Hands a page's extension request (JSON) to the order client's window as it is; kept until
        /// the window is there when none is.
        /// </summary>
        public void registerJsonEx(string jsoncode)
        {
            var handle = trader_instance.get_instance().handle_xiadan;
            if (handle > 0 && WinApi.IsWindow((IntPtr)handle))
            {
                IpcHelpers.SendCopyXmlData((IntPtr)trader_instance.get_instance().handle_mainwindow, (IntPtr)handle, jsoncode, jsoncode.Length);
                return;
            }
            trader_instance.get_instance().m_list_xiadan_queue.Enqueue(new trader_req_queue { str_cmd = "Inside_Msg", str_StockCode = "0", str_XMLData = jsoncode });
        }

        /// <summary>
        /// Sends one command to the order window: a message with the command, the stock code and the
        /// caller's XML, its switches as attributes (in the form of the account message the client
        /// takes: a GB2312 XML "message" with a "cmd" element). With no live window the command is
        /// queued and sent after the client's login.
        /// </summary>
        public void FastCallXiadanSingle(string cmd, string code, string xml, bool hide_active, bool pop_up, bool close_alert, bool return_result, int hwnd, string hq_callway)
        {
            if (hwnd <= 0 || !WinApi.IsWindow((IntPtr)hwnd))
            {
                trader_instance.get_instance().m_list_xiadan_queue.Enqueue(new trader_req_queue { str_cmd = cmd, str_StockCode = code, str_XMLData = xml, HqCallway = hq_callway });
                return;
            }
            var message = MakeXiadanMessage(cmd, code, xml, hide_active, pop_up, close_alert, return_result, hq_callway);
            IpcHelpers.SendCopyXmlData((IntPtr)trader_instance.get_instance().handle_mainwindow, (IntPtr)hwnd, message, message.Length);
        }

        /// <summary>The XML of one command for the order window (the caller's XML goes in as it is).</summary>
        public static string MakeXiadanMessage(string cmd, string code, string xml, bool hide_active, bool pop_up, bool close_alert, bool return_result, string hq_callway)
        {
            Func<bool, string> flag = value => value ? "1" : "0";
            return "<?xml version=\"1.0\" encoding=\"GB2312\"?>\r\n"
                + $"<message hide_active=\"{flag(hide_active)}\" pop_up=\"{flag(pop_up)}\" close_alert=\"{flag(close_alert)}\" return_result=\"{flag(return_result)}\" hq_callway=\"{SecurityElement.Escape(hq_callway ?? "0")}\" >\r\n"
                + $"<cmd>{SecurityElement.Escape(cmd ?? string.Empty)}</cmd><stockcode>{SecurityElement.Escape(code ?? string.Empty)}</stockcode>{xml}</message>";
        }
    }
}
