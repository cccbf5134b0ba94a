/*
 * Ad and payment hooks: returns L2 and payment URLs, runs async refresh and setup tasks, and shows
 * operation and account-opening windows.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Context.Misc
{
    public interface IAdRequester : IWeldalioInterface
    {
        string GetL2Url();

        string GetUrlToPay(string function);

        Task RefreshControlAccess();

        Task InitAdLink();

        Task InitQuitData();

        Window ShowOperationWindow(string key, string url, bool bFixedTitle = false);

        void ShowOpenAccountWindow();
    }
}
