/*
 * A CheckBox that offers handlers for blocking mouse presses and a write-only size setter.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 根据勾选状态改变边框色的CheckBox
    /// </summary>
    public class CheckBorderCheckBox : CheckBox
    {
        /// <summary>
        /// Marking the preview event handled keeps ordinary handlers of the matching up or down
        /// event further along the route from running; the handlers only act once something
        /// attaches them.
        /// </summary>
        public void CheckBoxOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public void CheckBoxOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public WidgetSize Size
        {
            set
            {
                // The value is used as a resource key, so the attached WidgetSize follows whatever
                // resource that key resolves to.
                SetResourceReference(WeldalioInfoElement.WidgetSizeProperty, value);
            }
        }
    }
}
