using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The XAML form {ctrl:ThemeResource L1}: the theme brush named by a BrushKeys member, taken as a
    /// dynamic resource so that it follows a theme change. A name that is no BrushKeys member is
    /// used as the resource key itself.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class ThemeResourceExtension : MarkupExtension
    {
        public ThemeResourceExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var member = typeof(BrushKeys).GetProperty(Key, BindingFlags.Public | BindingFlags.Static);
            var resourceKey = member?.GetValue(null) as string ?? Key;
            return new DynamicResourceExtension(resourceKey).ProvideValue(serviceProvider);
        }
    }
}
