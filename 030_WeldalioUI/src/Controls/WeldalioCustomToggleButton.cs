/*
 * The ToggleButton counterpart of WeldalioCustomButton, with the same key-based content, style and
 * tooltip setters (each skipping null or empty keys) and the same write-only colour-type and size
 * setters.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioCustomToggleButton : ToggleButton
    {
        public WeldalioCustomToggleButton()
        {
        }

        public string ContentKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Because empty values are skipped, assigning an empty key leaves the earlier
                    // content in place rather than clearing it.
                    ContentControlExtension.SetContentKey(this, value);
                }
            }
        }

        public string StyleKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ContentControlExtension.SetStyleKey(this, value);
                }
            }
        }

        public string ToolTipKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.SetResourceReference(ToolTipProperty, value);
                }
            }
        }

        public ColorType FuncColorType
        {
            set => SetValue(WeldalioInfoElement.ColorTypeProperty, value);
        }
        
        public WidgetSize Size
        {
            set => SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
        }
    }
}
