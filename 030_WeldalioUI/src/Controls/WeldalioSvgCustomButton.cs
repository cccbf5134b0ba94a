/*
 * Adds three things to the custom button: an icon geometry bound by resource key (null or empty
 * keys are ignored), an icon stretch, and a widget type. All three are held in attached properties
 * of WeldalioIconElement and WeldalioInfoElement.
 */
using System.Windows;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioSvgCustomButton : WeldalioCustomButton
    {
        public string GeometryKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A dynamic reference, so the geometry follows later changes to that resource.
                    this.SetResourceReference(WeldalioIconElement.GeometryProperty, value);
                }
            }
        }

        /// <summary>图标拉伸, as WeldalioSvgRadioButton's (the stock-warn bell sets it).</summary>
        public System.Windows.Media.Stretch IconStretch
        {
            get => (System.Windows.Media.Stretch)GetValue(WeldalioIconElement.StretchProperty);
            set => SetValue(WeldalioIconElement.StretchProperty, value);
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
