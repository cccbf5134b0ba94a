/*
 * Implements IFunctionCommand by opening UI surfaces: an alert window, the respond command on the
 * main window, and a chart-memo mini app window.
 */
using Weldalio.Content;
using Weldalio.Context;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk.StockWarn;

namespace Weldalio.Content
{
    class FunctionCommand : IFunctionCommand
    {
        public void OpenAlertManager()
        {
            StockWarnWindow stockWarnWindow = new StockWarnWindow();
            // The tab index comes from WarnController with a null argument; Show is non-modal, so
            // the method returns without waiting for the window to close.
            var SelectedIndex = WarnController.Instance.GetInitShowTabType(null);
            stockWarnWindow.Security = Security.BadSecurity;
            stockWarnWindow.SelectedIndex = SelectedIndex;

            stockWarnWindow.Show();
        }

        /// <summary>
        /// Executes the routed command with COMMANDID_RESPOND on the main window; if either as-cast
        /// yields null, this throws NullReferenceException.
        /// </summary>
        public void OpenMessageCenter()
        {
            ((ConsoleCommands.command_respond as ConsoleCommand).command as RoutedCommand).Execute(command_id.COMMANDID_RESPOND, Application.Current.MainWindow);
        }

        public void OpenMiniAssistant()
        {
            MiniApp.AppWindowShow(Weldalio.Sdk.MinAppType.ChartMemo);
        }

        public void OpenSecurityAddWindow(object dependencyObject)
        {
        }
    }
}
