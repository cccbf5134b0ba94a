/*
 * Client-side helpers: push a user action with an optional element, and fetch a security's market
 * group, news, announcements and courier text as strings. FindAncestor finds a typed WPF ancestor
 * of a DependencyObject.
 */
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.Context
{
    public interface IClientContextManager : IWeldalioInterface
    {
        void OnUserActionPush(string userAction, UIElement element = null);
        Task<string> GetMarketGroupAsync(Security security);
        Task<string> GetStockNewsAsync(Security security);
        Task<string> GetStockAnnouncementAsync(Security security);
        Task<string> GetStockCourierAsync(Security security);
        T FindAncestor <T>(DependencyObject obj) where T : class;
    }
}
