/*
 * Runs debug commands typed as text. A shared instance (Current) fills two tables when it is
 * built: numbered commands keyed by their code, and named commands keyed by fixed strings.
 * TryExcuteCommand uses the numbered table when the text contains the marker and the named table
 * otherwise. ShowTip shows a modal notice box, optionally with a button that opens a file or
 * folder through the Windows shell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.UI.Controls;

namespace Weldalio.Common
{
    public class WeldalioDebugerManager
    {
        /// <summary>
        /// Shared instance; it is assignable, so it can be swapped.
        /// </summary>
        public static WeldalioDebugerManager Current { get; set; } = new WeldalioDebugerManager();

        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string IpOperation, string IpFile, string IpParameters, string IpDirectory, int showcommand);

        /// <summary>
        /// Named command that opens the UI tool window.
        /// </summary>
        public class WeldalioUICommand : IDebugCommand
        {
            public void Excute(bool silent = true)
            {
                // Opening the tool window is queued twice on the dispatcher, so it runs only after
                // work that was already queued when the outer callback ran.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RuntimeMonitor.Current.OpenUIToolWindow();
                    }));
                }));
            }
            WeldalioDebugCode IDebugCommand.code { get; }
        }

        public class WeldalioCompanyCommand : IDebugCommand
        {
            public void Excute(bool silent = true)
            {
                // The widget is shown only when it is created as a Window; any other result is
                // ignored.
                var win = ModuleHost.CreatTradeWidget(TradeWidgetKeys.CompanyConfig) as Window;
                if (win != null)
                {
                    win.Show();
                }
            }

            WeldalioDebugCode IDebugCommand.code { get; }
        }

        /// <summary>
        /// Keyed by the command's code cast to int.
        /// </summary>
        private Dictionary<int, IDebugCommand> commands = new Dictionary<int, IDebugCommand>();
        private Dictionary<string, IDebugCommand> Strcommands = new Dictionary<string, IDebugCommand>();

        public WeldalioDebugerManager()
        {
            RegistorCommand(new DebugTimeIndex());
            RegistorCommand(new DebugSessionState());
            RegistorCommand(new MonitorCommand());
            RegistorCommand(new PassPortCommand());
            RegistorCommand(new OpenTestWebCommand());
            RegistorStrCommand();
        }

        /// <summary>
        /// Shows the notice without the open button.
        /// </summary>
        public void ShowTip(string Message)
        {
            ShowTip(Message, string.Empty);
        }
        public void ShowTip(string Message, string path)
        {
            NotifyBox box = new NotifyBox
            {
                Mode = NotifyType.Ok
            };
            box.MessageContent.Text = Message;
            box.MessageContent.Width = 280;
            box.MessageTitle.Content = "调试";
            box.MessageTitle.HorizontalContentAlignment = HorizontalAlignment.Center;
            box.MessageTitle.SetForegroundKey(BrushKeys.C2);
            box.LeftButton.Visibility = Visibility.Collapsed;
            box.RightButton.Content = "知道了";
            box.ImageLabel.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(path))
            {
                box.LeftButton.Visibility = Visibility.Visible;
                box.LeftButton.Content = "打开";
                // The file or folder is opened when the "打开" button is pressed. The box's own
                // handler marks that click handled, so this one asks for handled clicks too.
                box.LeftButton.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => ShellExecute(IntPtr.Zero, "open", path, null, null, 5)), true);
            }
            // The dialog blocks until it is closed; a true result closes the window explicitly.
            WeldalioWindow window = box.MakeNotifyWindow(box, 322, 170, WindowStartupLocation.CenterScreen, Application.Current.MainWindow, "提示");
            if ((bool)window.ShowDialog())
            {
                window.Close();
            }
        }

        /// <summary>
        /// A later command with the same code replaces the earlier one.
        /// </summary>
        private void RegistorCommand(IDebugCommand command)
        {
            commands[(int)command.code] = command;
        }

        public bool TryExcuteCommand(string command_str)
        {
            return TryExcuteCommand(command_str, false);
        }

        public bool TryExcuteCommand(string command_str, bool silent)
        {
            // Example: "HEVODEBUGCODE12" becomes "12" and runs the command registered under code
            // 12, returning true. Leftover text that is not a number, or an unknown code, returns
            // false.
            if (command_str.Contains("HEVODEBUGCODE"))
            {
                if (int.TryParse(command_str.Replace("HEVODEBUGCODE", ""), out int codeInt))
                {
                    if (commands.ContainsKey(codeInt))
                    {
                        commands[codeInt].Excute(silent);
                        return true;
                    }
                }
            }
            else
            {
                // Named commands run here, but the method still returns false for them.
                if(Strcommands.TryGetValue(command_str, out var strcommand)) strcommand.Excute(silent);
            }
            return false;
        }
        /// <summary>
        /// Public, so calling it again only reassigns the same two keys.
        /// </summary>
        public void RegistorStrCommand()
        {
            Strcommands[WeldalioDebugString.WeldalioUI] = new WeldalioUICommand();
            Strcommands[WeldalioDebugString.WeldalioCompany] = new WeldalioCompanyCommand();
        }
    }
}
