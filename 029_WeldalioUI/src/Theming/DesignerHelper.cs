/*
 * Reports whether code runs inside a XAML designer, reading the default value of the designer-mode
 * property's metadata once and caching it in a nullable field.
 */
using System.ComponentModel;
using System.Windows;

namespace Weldalio.UI.Theming
{
    public class DesignerHelper
    {
        private static bool? _isInDesignMode;

        public static bool IsInDesignMode
        {
            get
            {
                if (!_isInDesignMode.HasValue)
                {
                    _isInDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;
                }
                return _isInDesignMode.Value;
            }
        }
    }
}
