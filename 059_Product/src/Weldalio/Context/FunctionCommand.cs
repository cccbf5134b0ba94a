/*
 * Opens tool windows and panels for the context layer. Some are built directly as windows, and
 * others are opened by sending command ids to the main window's console commands.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.StockWarn;
using Weldalio.Util;
using System.Windows;

namespace Weldalio.Context
{
    internal class FunctionCommand : Singleton<FunctionCommand>, IFunctionCommand
    {
        public void OpenAlertManager()
        {
            // A new alert window is created on every call. It starts with no security selected and
            // on the tab that WarnController reports as initial, and Show opens it without
            // blocking.
            var window = new StockWarnWindow()
            {
                Security = Security.BadSecurity,
                SelectedIndex = WarnController.Instance.GetInitShowTabType()
            };
            window.Show();
        }

        public void OpenMessageCenter()
        {
            ConsoleCommands.command_respond.command.Execute(command_id.cmd_msg_review, Application.Current.MainWindow);
        }

        public void OpenMiniAssistant()
        {
            MiniApp.AppWindowShow(MinAppType.AIME);
        }

        public void OpenSecurityAddWindow(object dependencyObject)
        {
        }

        public void OpenModuleToolBox()
        {
            CustomPageManager.Instance.CustomWidgetSettingBox.Show();
        }
    }
}
