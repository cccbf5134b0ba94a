/*
 * Declares the sharing hooks: an async user-auth request and an auth guide, an enabled check, a
 * sized web dialog, and prompts anchored to an element.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    public interface IDrawlineShare
    {
        Task<bool> DoUserAuthRequest();
        bool IsShareEnabled();
        void DoUserAuthGuide();
        void OpenShareWebDialog(string title, string data, double width = 635, double height = 470, object param = null);
        void ShowPrompt(string title, string text, FrameworkElement targetElement);
        void ShowPrompt(string textKey, FrameworkElement targetElement);
    }
}
