using System.Windows;
using System.Windows.Documents;
using Weldalio.UI;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Helpers that widgets call on themselves and on the layouts they build.
    /// </summary>
    public static partial class WidgetExtension
    {
        /// <summary>
        /// Gives the element, and the text inside it, the theme's default font family and normal
        /// font size. Both follow the theme when it changes, because they are resource references.
        /// </summary>
        public static void SetDefaultFontConfig(this FrameworkElement element)
        {
            element.SetResourceReference(TextElement.FontFamilyProperty, FontKeys.Family);
            element.SetResourceReference(TextElement.FontSizeProperty, FontKeys.Normal);
        }
    }
}
