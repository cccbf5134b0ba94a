using System.Windows;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioSvgCustomButton : WeldalioCustomButton
    {
        /// <summary>
        /// The icon geometry follows the named resource dynamically. Null or empty keys leave it
        /// unchanged.
        /// </summary>
        public string GeometryKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.SetResourceReference(WeldalioIconElement.GeometryProperty, value);
                }
            }
        }

        public WidgetType SvgWidgetType
        {
            set => SetValue(WeldalioInfoElement.WidgetTypeProperty, value);
        }
        
        public WeldalioSvgCustomButton()
        {
        }
    }
}
