using System.Windows;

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

        public void ApplyColorScheme(ResourceDictionary rd, ThemeColorScheme color_scheme)
        {
            Theme.ApplyColorScheme(rd, color_scheme);
        }
    }
}
