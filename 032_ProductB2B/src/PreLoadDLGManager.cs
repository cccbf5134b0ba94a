/*
 * Keeps one hidden native window that a separately launched trading process can report its window
 * handle to. StartPreLoad creates that window once, hooks its message processing, and asks the
 * trade commands to start the "Xiadan" preload, passing this window's handle. When a copy-data
 * message of type 2 carrying preload=1 arrives, the sender's handle is stored, and CanPreLoad
 * reports both handles and whether that trade window still exists. EndPreLoad clears both handles
 * and closes the window, so the next StartPreLoad builds a new one.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using Weldalio.UI.Theming.Controls;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Weldalio.Core;

namespace Product.B2B
{
    /// <summary>
    /// 预加载对话框
    /// </summary>
    internal class PreLoadDLGManager
    {
        private static object _sync = new object();

        /// <summary>
        /// Created lazily by Instanse with double-checked locking on _sync.
        /// </summary>
        private static PreLoadDLGManager _instanse;

        public static PreLoadDLGManager Instanse
        {
            get
            {
                if (_instanse == null)
                {
                    lock (_sync)
                    {
                        if (_instanse == null)
                        {
                            _instanse = new PreLoadDLGManager();
                        }
                    }
                }
                return _instanse;
            }
        }
        public int WeldalioPreLoadWindowHwmd
        {
            get
            {
                // The handle is read once and cached; zero means it was not read yet or EndPreLoad
                // cleared it.
                if (weldalioPreLoadWindowHwmd == 0 && PreLoadWindow != null)
                {
                    weldalioPreLoadWindowHwmd = PreLoadWindow.GetWin32Handle();
                }
                return weldalioPreLoadWindowHwmd;
            }
        }

        public void StartPreLoad()
        {
            // Installs the default window procedure only when none is set, so an existing one is
            // kept.
            if (WeldalioWindow.CustomWindowProc == null)
            {
                WeldalioWindow.CustomWindowProc = WeldalioWindowExtension.WndProc;
            }

            if (PreLoadWindow == null)
            {
                PreLoadWindow = new WeldalioWindow();
                PreLoadWindow.Width = 0;
                PreLoadWindow.Height = 0;
                PreLoadWindow.MinHeight = 0;
                PreLoadWindow.MinHeight = 0;

                PreLoadWindow.FuncHandle += HandlePreLoadFuncMessage;
                PreLoadWindow.HideCaptionBar();
                PreLoadWindow.WindowState = WindowState.Minimized;
                PreLoadWindow.ShowInTaskbar = false;
                // Showing and then hiding creates the native window, so its handle exists for the
                // hook below and for the trade launch without the window staying visible.
                PreLoadWindow.Show();
                PreLoadWindow.Hide();

                HwndSource handleSource = HwndSource.FromHwnd(new WindowInteropHelper(PreLoadWindow).Handle);
                // Every message to the preload window now passes through WpfWindowPreProc.
                handleSource.AddHook(WpfWindowPreProc);
            }

            (trade_commands.instance as TradeCommandsB2B).ShellExcutePreLoadTrade(WeldalioPreLoadWindowHwmd, "Xiadan");
        }

        public void EndPreLoad()
        {
            // -1 means no trade window has reported yet; CanPreLoad treats any value not greater
            // than zero as unavailable.
            TradePreLoadCtrlHwnd = -1;
            weldalioPreLoadWindowHwmd = 0;

            if (PreLoadWindow != null)
            {
                PreLoadWindow.FuncHandle -= HandlePreLoadFuncMessage;
                PreLoadWindow.Close();
                PreLoadWindow = null;
            }
        }

        /// <summary>
        /// 交易预加载进程的Hwmd
        /// </summary>
        public int TradePreLoadCtrlHwnd { get; private set; } = -1;

        /// <summary>
        /// 预加载窗口的Hwnd
        /// </summary>
        private int weldalioPreLoadWindowHwmd = 0;

        /// <summary>
        /// 预加载的本地窗口
        /// </summary>
        private WeldalioWindow PreLoadWindow;

        /// <summary>
        /// 是否可被预加载
        /// </summary>
        /// <param name="tradeHwmd"></param>
        /// <returns></returns>
        public bool CanPreLoad(out int tradeHwmd, out int preloadHwmd)
        {
            tradeHwmd = TradePreLoadCtrlHwnd;
            preloadHwmd = WeldalioPreLoadWindowHwmd;

            // A handle reported earlier can go stale if that window closes, so IsWindow is checked
            // on every call instead of trusting the stored number.
            if (tradeHwmd > 0 && WinApi.IsWindow(new IntPtr(tradeHwmd)))
            {
                return true;
            }
            return false;
        }

        private IntPtr WpfWindowPreProc(System.IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Copied into a local first so that the delegate checked for null is the same one
            // called.
            WindowProc windowsProc = WeldalioWindow.CustomWindowProc;
            if (null != windowsProc)
            {
                windowsProc(PreLoadWindow, hwnd, msg, wParam, lParam, ref handled);
            }

            // The handled flag is left to the custom procedure, while the return value is always
            // 1.
            return new IntPtr(1);
        }

        private void HandlePreLoadFuncMessage(int hWnd, int type, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            // Only the low byte of dwData selects the message type: for example, 0x0102 masks to 2
            // and is handled, while 0x0103 is ignored.
            if ((pStruct.dwData & 0x000000ff) == 2)
            {
                HandleCopyPreLoadWndHandle(hWnd, pStruct);
            }
        }

        private void HandleCopyPreLoadWndHandle(int hWnd, COPYDATASTRUCT_C_SHARP_EX pStruct)
        {
            // The copied text is parsed into key/value pairs; only "preload" equal to "1" records
            // the sender, and any other message leaves the stored handle unchanged.
            Dictionary<string, string> dictPara = IntradeUtility.ParseText(pStruct.lpData);
            if (dictPara.TryGetValue("preload", out string value) && value == "1")
            {
                TradePreLoadCtrlHwnd = hWnd;
            }
        }
    }
}
