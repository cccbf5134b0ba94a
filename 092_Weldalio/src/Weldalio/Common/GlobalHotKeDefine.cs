/*
 * Debug commands that each implement IDebugCommand. Four of them do work: three dump runtime data
 * (session time-zone data, session state text, the auth passport value) into a new text file in
 * the TEMP directory, and one opens a monitor window. The two session dumps do their work on a
 * thread-pool task and go back to the UI dispatcher only to show a tip. The other commands post
 * their work straight to the dispatcher. In the three dump commands, silent only hides the success
 * tip that shows the file path.
 */
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;

namespace Weldalio.Common
{
    public sealed class WeldalioDebugString
    {
        public static string WeldalioUI { get; } = "HEVOUI";
        public static string WeldalioCompany { get; } = "HEVOCOMPANY";
    }

    public class DebugTimeIndex : IDebugCommand
    {
        /// <summary>
        /// Returns at once, because the query, the file write and the tip all run on a thread-pool
        /// task. The caller gets no completion signal and sees no exception.
        /// </summary>
        public void Excute(bool silent = false)
        {
            Task.Run(() =>
            {
                try
                {
                    var allData = Weldalio.Sdk.time_zone_market_info_service.instance.GetAllSessionData();

                    string content = string.Empty;

                    // Each entry adds one line of the form "Code:<key> TimeZone:<value>" ending in
                    // CRLF. An empty result still writes an empty file.
                    foreach (var pair in allData)
                    {
                        content += string.Format("Code:{0} TimeZone:{1} \r\n", pair.Key.ToString(), pair.Value);
                    }

                    // If TEMP is not set, dir is null and Path.Combine throws. The catch below
                    // handles it and shows the failure tip.
                    var dir = Environment.GetEnvironmentVariable("TEMP");
                    // The current tick count in the name gives each run its own file instead of
                    // overwriting the previous dump.
                    string filePath = System.IO.Path.Combine(dir, string.Format("timezone_{0}.txt", DateTime.Now.Ticks));
                    System.IO.File.WriteAllText(filePath, content);

                    if (!silent)
                    {
                        // The tip must be marshalled back to the UI thread because this code runs
                        // on a pool thread. ApplicationIdle lets pending UI work run first.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                            new Action(() => {
                                WeldalioDebugerManager.Current.ShowTip("路径" + filePath);
                            }));
                    }

                }
                catch (Exception)
                {
                    // The failure tip is shown whatever silent is, so silent calls still report
                    // errors. The exception itself is discarded.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        WeldalioDebugerManager.Current.ShowTip("获取失败时间轴信息失败");
                    }));
                }
            });
        }

        WeldalioDebugCode IDebugCommand.code
        {
            get;
        }
    }

    public class DebugSessionState :IDebugCommand
    {
        public void Excute(bool silent = false)
        {
            Task.Run(() =>
            {
                try
                {
                    // Same flow as the time-zone dump, but the whole session-state text comes from
                    // one call, and the file path is also passed to ShowTip as a second argument.
                    string content = Weldalio.Sdk.NewProtocol.DataCenter.GetSesstionState();

                    var dir = Environment.GetEnvironmentVariable("TEMP");
                    string filePath = System.IO.Path.Combine(dir, string.Format("SessionState_{0}.txt", DateTime.Now.Ticks));
                    System.IO.File.WriteAllText(filePath, content);

                    if (!silent)
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                            new Action(() => {
                                WeldalioDebugerManager.Current.ShowTip("路径" + filePath, filePath);
                            }));
                    }

                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        WeldalioDebugerManager.Current.ShowTip("获取失败时间轴信息失败");
                    }));
                }
            });
        }

        WeldalioDebugCode IDebugCommand.code
        {
            get;
        }
    }
    

    public class MonitorCommand :IDebugCommand
    {
        /// <summary>
        /// silent has no effect here. The window is opened on the UI thread through the dispatcher.
        /// </summary>
        public void Excute(bool silent)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RuntimeMonitor.Current.OpenMonitorWindow();
            }));
        }

        WeldalioDebugCode IDebugCommand.code
        {
            get;
        }
    }
    
    public class PassPortCommand : IDebugCommand
    {
        public void Excute(bool silent)
        {
            // Unlike the two session dumps, this reads the token, writes the file and shows the
            // tip all on the UI thread, with no try/catch around them.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var val = Weldalio.Sdk.NewProtocol.DataCenter.UserToken.AuthPassport.PassportValueString;
                var dir = Environment.GetEnvironmentVariable("TEMP");
                string filePath = System.IO.Path.Combine(dir, string.Format("PassPort_{0}.txt", DateTime.Now.Ticks));
                System.IO.File.WriteAllText(filePath, val);

                if (!silent)
                {
                    WeldalioDebugerManager.Current.ShowTip("路径" + filePath, filePath);
                }
            }));
        }

        WeldalioDebugCode IDebugCommand.code
        {
            get;
        }
    }

    public class OpenTestWebCommand : IDebugCommand
    {
        public void Excute(bool silent)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                
            }));
        }

        WeldalioDebugCode IDebugCommand.code
        {
            get;
        }
    }
}
