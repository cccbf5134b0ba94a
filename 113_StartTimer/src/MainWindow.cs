/*
 * Shows a running stopwatch and logs text that other programs send to the window. A 30 ms timer
 * samples a Stopwatch and hands the reading to the UI thread for display. Once the native window
 * exists, a message hook reads WM_COPYDATA. Each non-empty string other than "stop" is appended to
 * the log with the milliseconds since the previous logged string. "stop" freezes both the
 * stopwatch and the display.
 */
using StartTimer;
using System;
using System.Windows;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Interop;
using System.Media;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Controls;

namespace StartTimer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, which is why its handler goes through the
        /// Dispatcher.
        /// </summary>
        System.Timers.Timer time = new System.Timers.Timer();
        Stopwatch start = new Stopwatch();//计时器
        public MainWindow()
        {
            InitializeComponent();
            time.Interval = 30;
            tim.Text = "00:00";
            time.Elapsed += (s1, e1) => {
                // Example: 125430 ms gives 125 s, 125 % 3600 / 60 = 2 and 125 % 60 = 5, shown as
                // "125430毫秒,02:05:430"; the minutes wrap to 00 after an hour.
                long total = start.ElapsedMilliseconds;
                this.Dispatcher.Invoke(() => {
                    tim.Text = total.ToString() +
                    "毫秒," + String.Format("{0:D2}", (int)(total / 1000 % 3600 / 60)) +
                     ":" + String.Format("{0:D2}", (int)(total / 1000 % 60)) +
                     ":" + String.Format("{0:D3}", (int)(total % 1000));
                },DispatcherPriority.Send);
            };
            //程序启动后开始计时
            time.Start();
            // Counting begins at construction, before the window is shown.
            start.Start();
            // The HWND the hook needs exists only once SourceInitialized is raised.
            SourceInitialized += new System.EventHandler(this.HandleSourceInitialized);
        }
        public void HandleSourceInitialized(object sender, System.EventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle).AddHook(WpfWindowPreProc);
        }
        /// <summary>
        /// Elapsed milliseconds at the previous logged message; starting at 0 makes the first gap
        /// the time since startup.
        /// </summary>
        long last_mill = 0;
        /// <summary>
        /// Matches the native COPYDATASTRUCT layout so lParam can be read through a pointer; the
        /// pointer-sized fields keep this valid on 32- and 64-bit processes.
        /// </summary>
        public struct COPYDATASTRUCT_C
        {
            public UIntPtr dwData; //ULONG_PTR
            public uint cbData; //DWORD
            public IntPtr lpData; //LPVOID
        }

        public struct COPYDATASTRUCT_C_SHARP
        {
            public uint dwData; //unsigned long
            public uint cbData; //DWORD
            public string lpData;
        }
        public struct COPYDATASTRUCT_C_SHARP_EX
        {
            public uint dwData; //unsigned long
            public uint cbData; //DWORD
            public string lpData;
            public IntPtr pre_lpData;
        }
        public struct COPYDATASTRUCT_XIANDAN
        {
            public uint m_nType;
            public uint m_nShowCmd;
            public IntPtr m_hWnd;
            public uint m_nStyle;
            public uint m_nHeight;
        }
        public delegate void handle_copydata_function(int hWnd, int type, COPYDATASTRUCT_C_SHARP_EX pStruct);

        public class Win32Functions
        {
            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            public static extern int SendMessage(
                    IntPtr hwnd,
                    uint Msg,
                    IntPtr wParam,
                    IntPtr lParam
                );
            [DllImport("user32.dll", EntryPoint = "ChangeClipboardChain")]
            public static extern bool ChangeClipboardChain(IntPtr hwndRemove, IntPtr hWndNewNext);
        }

        public class Win32Consts
        {
            public const int WM_COPYDATA = 0x4A;
            public const int WM_GETMINMAXINFO = 0x0024;
            public const int WM_HOTKEY = 0x0312;
            public const int WM_DRAWCLIPBOARD = 0x0308;
            public const int WM_CHANGECBCHAIN = 0x031D;
        }
        public virtual IntPtr WpfWindowPreProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32Consts.WM_COPYDATA:
                {
                    COPYDATASTRUCT_C_SHARP_EX cd;
                    unsafe
                    {
                        // lParam points at memory owned by the sender.
                        COPYDATASTRUCT_C* pCD = (COPYDATASTRUCT_C*)(lParam.ToPointer());
                        // The cast keeps only the low 32 bits.
                        cd.dwData = (uint)pCD->dwData.ToUInt64();
                        cd.cbData = pCD->cbData;
                        cd.pre_lpData = pCD->lpData;
                        if(cd.cbData < 0)
                        {
                            handled = true;
                        }
                        else
                        if(cd.cbData > 0)
                        { 
                            byte[] bt = new byte[cd.cbData];
                            Marshal.Copy(pCD->lpData, bt, 0, (int)cd.cbData);
                            // cbData counts bytes, and Encoding.Default decodes them, so the
                            // sender must use that code page for "stop" to match.
                            cd.lpData = System.Text.Encoding.Default.GetString(bt);
                            if(cd.lpData == "stop")
                            {
                                // ElapsedMilliseconds is frozen from here on; after one more
                                // logged message, later ones show a gap of 0.
                                start.Stop();
                                time.Stop();
                            }
                            else
                            {
                                long nowmill = start.ElapsedMilliseconds;
                                // Example: messages at 1200 ms and 1750 ms log "text  1200" and
                                // then "text  550".
                                box.AppendText(cd.lpData + "  " + (nowmill - last_mill).ToString() + "\r\n");
                                last_mill = nowmill;
                            }
                            // Marked handled, so WPF passes WM_COPYDATA to no further hooks or the
                            // default window procedure.
                            handled = true;
                        }
                        else
                            handled = true;
                        // 很快就会被释放掉，必须先大致备份下知道目标程序结束。
                    }
                    break;
                }
                default:
                {
                    break;
                }

            }
            // The sender's SendMessage receives this zero as its result.
            return IntPtr.Zero;
        }
    }
}
