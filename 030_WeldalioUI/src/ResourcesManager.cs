using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI
{
    /// <summary>
    /// The older name of the theme's running state: callers reach the current skin's name and
    /// apply colour schemes through <see cref="Current"/>; both are held by <see cref="Theme"/>.
    /// </summary>
    public class ResourcesManager
    {
        public static ResourcesManager Current { get; } = new ResourcesManager();

        private ResourcesManager() { }

        public string ThemeName => Theme.LastThemeName;

        private ResourceDictionary _tradeResources;

        /// <summary>
        /// The trade windows' styles by key: "TxtLogin", the sign-in boxes' text box (the theme's
        /// text and caret, its border colour, no background of its own).
        /// </summary>
        public ResourceDictionary TradeResources => _tradeResources ?? (_tradeResources = CreateTradeResources());

        private static ResourceDictionary CreateTradeResources()
        {
            var txtLogin = new Style(typeof(TextBox));
            txtLogin.Setters.Add(new Setter(Control.ForegroundProperty, new DynamicResourceExtension(BrushKeys.Text)));
            txtLogin.Setters.Add(new Setter(System.Windows.Controls.Primitives.TextBoxBase.CaretBrushProperty, new DynamicResourceExtension(BrushKeys.Text)));
            txtLogin.Setters.Add(new Setter(Control.BorderBrushProperty, new DynamicResourceExtension(BrushKeys.L2)));
            txtLogin.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Transparent));
            return new ResourceDictionary { { "TxtLogin", txtLogin } };
        }

        public void ApplyColorScheme(ResourceDictionary rd, ThemeColorScheme color_scheme)
        {
            Theme.ApplyColorScheme(rd, color_scheme);
        }
    }
}
