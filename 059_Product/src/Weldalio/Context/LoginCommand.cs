/*
 * Handles login lifecycle requests. Exit and Logout both close the main window, while ReLogin and
 * Restart both switch the logged-in customer through UserInfoCenterPopuoControl with null
 * arguments.
 */
using Weldalio.Context;
using Weldalio.Util;
using Product.Voyager;
using System.Windows;

namespace Weldalio.Context
{
    internal class LoginCommand : Singleton<LoginCommand>, ILoginCommand
    {
        public void Exit()
        {
            Application.Current.MainWindow.Close();
        }

        public void Logout()
        {
            Application.Current.MainWindow.Close();
        }

        public void ReLogin()
        {
            UserInfoCenterPopuoControl.ChangeLogginCustomer(null, null);

        }

        public void Restart()
        {
            UserInfoCenterPopuoControl.ChangeLogginCustomer(null, null);

        }
    }
}
