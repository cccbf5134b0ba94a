/*
 * Opens support destinations. Community and help pages open in the browser through ExplorerHelper,
 * the service dialog and feedback window open directly, and the about box opens through the main
 * window's command_respond command.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;
using Product;
using Product.Voyager;
using System.Windows;

namespace Weldalio.Context
{
    internal class SupportCommand : Singleton<SupportCommand>, ISupportCommand
    {
        public void OpenCommunity(string security)
        {
            // The security argument is not used; the same community page opens every time.
            ExplorerHelper.OpenHttp("http://t.sample-software.example/circle/11889/");
        }

        public void OpenCustomerService()
        {
            UserInfoCenter.ShowLevel2ServiceDialog();
        }

        public void OpenFeedBack()
        {
            Weldalio.Sdk.Helpers.ShowFeedbackWindow();
        }

        public void OpenHelpCenter()
        {
            ExplorerHelper.OpenHttp(@"http://help.sample-software.example/faq/front/1/");
        }

        public void OpenAboutBox()
        {
            ConsoleCommands.command_respond.command.Execute(command_id.cmd_about, Application.Current.MainWindow);
        }
    }
}
