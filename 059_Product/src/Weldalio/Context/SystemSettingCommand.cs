/*
 * Opens system settings by sending the cmd_settings id through command_respond, with the main
 * window as the command target.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Windows;

namespace Weldalio.Context
{
    internal class SystemSettingCommand : Singleton<SystemSettingCommand>, ISystemSettingCommand
    {
        public void OpenSystemSetting()
        {
            ConsoleCommands.command_respond.command.Execute(command_id.cmd_settings, Application.Current.MainWindow);
        }
    }
}
