/*
 * Records login-flow milestones as millisecond offsets on one shared static stopwatch. When the
 * main window appears, it posts the derived durations to APM as a pc-login event. OnProgramStart
 * must be called first because only it starts the stopwatch; the other On methods just read it. A
 * milestone that is never reached stays 0 and skews the differences built from it.
 */
using Weldalio.Core.Protocols;
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Threading;

namespace Weldalio.Sdk.ApmReport
{
    public static class LoginIndicators
    {
        private static Stopwatch _stopwatch = new Stopwatch();
        private static long _programStart = 0;
        private static long _loginBoxShown = 0;
        private static long _startLogin = 0;
        private static long _mainWindowShown = 0;
        private static long _mainWindowLoading = 0;
        internal static long ProgramStartTimestamp = 0;
        public static void OnProgramStart()
        {
            _stopwatch.Start();
            _programStart = _stopwatch.ElapsedMilliseconds;
            // Only the first call stores the raw high-resolution timestamp. Later calls leave it
            // alone, since the exchange happens only while the value is still 0.
            Interlocked.CompareExchange(ref ProgramStartTimestamp, Stopwatch.GetTimestamp(), 0);
        }

        /// <summary>
        /// LoginBox显示时间
        /// </summary>
        public static void OnLoginBoxShown()
        {
            _loginBoxShown = _stopwatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// 开始登录时间
        /// </summary>
        public static void OnLogin()
        {
            _startLogin = _stopwatch.ElapsedMilliseconds;
        }

        public static void OnLoadingWindow()
        {
            _mainWindowLoading = _stopwatch.ElapsedMilliseconds;
        }


        /// <summary>
        /// 主界面显示的时间
        /// </summary>
        public static void OnPrimaryWindowShown()
        {
            try
            {
                // Stopping freezes the clock, so any milestone read after this returns the same
                // final value.
                _stopwatch.Stop();
                _mainWindowShown = _stopwatch.ElapsedMilliseconds;

                Logger.Info($"TimeLogger End: 加载耗时 {_mainWindowShown - _mainWindowLoading}!");
                Logger.Info($"TimeLogger End: 登录耗时 {_mainWindowShown - _startLogin}!");
                var metricInfo = new
                {
                    version = "1.0",
                    startLoginTime = _startLogin,
                    endLoginTime = _mainWindowShown
                };

                // Example: start 0, login box at 1200, login at 5000, loading at 6000 and main
                // window at 9000. These give mLoginViewTime 1200, mLoginTime 4000 and
                // mMainViewCreateTime 3000.
                var infoDetail = new
                {
                    mStart = _programStart,
                    mShowLogin = _loginBoxShown,
                    mLoginViewTime = _loginBoxShown - _programStart,
                    mLoginTime = _mainWindowShown - _startLogin,
                    mMainViewCreateTime = _mainWindowShown - _mainWindowLoading
                };

                PerformanceMonitor.PostLogToApm("pc-login", "apm_login_ok", "Login", "LoginTime", "0", JsonSerializer.Serialize(metricInfo), JsonSerializer.Serialize(infoDetail));
            }
            catch (Exception ex)
            {
                Logger.Info($"[PerformanceMonitor] error in upload login time.{ex}");
            }
        }
    }
}
