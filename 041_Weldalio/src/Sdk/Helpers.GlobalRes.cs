using System.Windows;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The application's resources (its theme's styles, brushes and texts), which 108's
        /// recommendation widget looks its styles and tooltip up in by key.
        /// </summary>
        public static ResourceDictionary _global_res => Application.Current.Resources;
    }
}
