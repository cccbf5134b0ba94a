using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// A text box for one whole number (an hour, minute or second field): typed or pasted text other
    /// than digits is refused, and the mouse wheel steps the number by one (up adds, down takes away),
    /// keeping the text's width ("09" becomes "10" or "08"). It does not wrap or clamp: the control
    /// around it rolls -1 or 60 over, and the draw-line windows read the text after each wheel turn.
    /// </summary>
    public class NumbiricTextBox : TextBox
    {
        public NumbiricTextBox()
        {
            PreviewTextInput += (sender, e) => e.Handled = !e.Text.All(char.IsDigit);
            DataObject.AddPastingHandler(this, OnPasting);
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.DataObject.GetData(typeof(string)) is string text) || !text.All(char.IsDigit))
            {
                e.CancelCommand();
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if (IsReadOnly || !IsEnabled)
            {
                return;
            }
            int.TryParse(Text, out int value);
            value += e.Delta > 0 ? 1 : -1;
            Text = value.ToString("D" + Text.Length);
        }
    }
}
