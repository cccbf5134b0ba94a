using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// A text box whose Enter key moves the focus on. The watch-assist parameter boxes bind their
    /// text with UpdateSourceTrigger.LostFocus and check it in LostFocus, so Enter commits and checks
    /// the value as leaving the box does.
    /// </summary>
    public class ChangeFoucusTextBox : TextBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
