using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// A web page shown in a module, a tab or a window through the system browser control
    /// (`_webbrowser`), hosted in WPF. Callers navigate once the control is loaded.
    /// A control taken out of the visual tree loses its hosted window, and a blanked page loses its
    /// content: both need a reload (<see cref="is_need_reload"/>) before the page is shown again.
    /// </summary>
    public class WebControl : UserControl
    {
        public System.Windows.Forms.WebBrowser _webbrowser = new System.Windows.Forms.WebBrowser();

        public WebControl() : this(null)
        {
        }

        /// <param name="module">The module the page belongs to; null for a page in a window of its own.</param>
        public WebControl(ViewableModule module)
        {
            ParentModule = module;
            Content = new WindowsFormsHost { Child = _webbrowser };
            Unloaded += (sender, e) => is_need_reload = true;
        }

        public ViewableModule ParentModule { get; }

        /// <summary>Set on the popup that shows where a table field's data comes from.</summary>
        public bool IsSourceWeb { get; set; }

        /// <summary>True until a page is navigated, and again once the control was unloaded or blanked.</summary>
        public bool is_need_reload { get; private set; } = true;

        public void navigate(string url)
        {
            _webbrowser.Navigate(url);
            is_need_reload = false;
        }

        public void GotoBlankPage()
        {
            _webbrowser.Navigate("about:blank");
            is_need_reload = true;
        }
    }
}
