/*
 * Polls a process on a timer and, the first time it is reported not responding, starts a
 * background upload of a hang log through TraceID. StartWork stores the process and starts the
 * timer. HasSend latches after the first report, so each handler sends at most once, and CheckLock
 * drops ticks that overlap a check still in progress.
 */
using WelmeVan.ViewModel;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;

namespace WelmeVan.Handler
{
    class UiHangHandler
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on the thread pool, so ticks can run concurrently.
        /// </summary>
        private readonly Timer SendMessageTimer = new();
        private static int SendMessageTimerInterval = 2; //实时检测间隔
        private Process Process;
        public int WindowHwnd = 0;
        private bool HasSend = false;
        private readonly object CheckLock = new();
        public void StartWork(Process process, int windowHwnd)
        {
            Process = process;
            WindowHwnd = windowHwnd;

            SendMessageTimer.Elapsed += (se, e1) => WatchSendMessage();
            // Converts seconds to milliseconds: 2 gives 2000.
            SendMessageTimer.Interval = 1000 * SendMessageTimerInterval;
            SendMessageTimer.Start();
        }

        private void WatchSendMessage()
        {
            try 
            {
                if (Process.HasExited)
                {
                    SendMessageTimer.Stop();
                    return;
                }
                // Skips this tick instead of blocking if another check holds the lock.
                if (!System.Threading.Monitor.TryEnter(CheckLock))
                    return;
                try
                {
                    if (HasSend)
                        return;
                    Process.Refresh();
                    if (!Process.Responding)
                    {
                        HasSend = true;
                        // Fire-and-forget, so the tick returns without waiting for the upload.
                        Task.Run(async () => await CaptureThread());
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(CheckLock);
                }
            }
            catch (Exception) { }
        }



        private async Task CaptureThread()
        {
            TraceID traceID = new();
            await traceID.UploadMessageAsync("UI卡死日志", "UiHangStack", "0");
        }
    }
}
