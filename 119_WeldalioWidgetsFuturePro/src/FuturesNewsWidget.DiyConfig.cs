using System.Windows;
using Weldalio.CompositeControl.NewsWindow;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.FuturePro
{
    /// <summary>
    /// The futures news widget's other half: the page of a clicked item, and the setting that
    /// DiyFuturesNewsWidget hands it and keeps with the DIY layout.
    /// </summary>
    public partial class FuturesNewsWidget : IDiyConfig
    {
        readonly NewsWindowClass _news_window = new NewsWindowClass();

        /// <summary>
        /// The DIY layout's setting for this widget (empty until one is set); it is given back
        /// unchanged when the layout is saved.
        /// </summary>
        string _diy_config = string.Empty;

        /// <summary>
        /// Opens a clicked item's page in the news window over the widget's window, titled by the
        /// page.
        /// </summary>
        void ShowWebDialogue(string url)
        {
            _news_window.ShowWebDialogue(url, Window.GetWindow(this) as WeldalioWindow, true);
        }

        public string GetConfig() => _diy_config;

        /// <summary>
        /// An empty setting keeps the one held.
        /// </summary>
        public void SetConfig(string config)
        {
            if (!string.IsNullOrEmpty(config))
            {
                _diy_config = config;
            }
        }
    }
}
