/*
 * Restricts a hotkey-aware text box to numeric typing. It applies the application's default
 * TextBox style and turns off the input method editor. It swallows the Space key, allows a decimal
 * point only if none would remain after replacing the selection, and drops any other text input
 * that fails the isNumberic check.
 */
using Flight.Base;
using Weldalio.Interface;
using Weldalio.Sdk.Misc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    public class DoubleTextBox : TextBoxHotKeyControl
    {
        public DoubleTextBox()
        {
            Style style = Application.Current.FindResource(typeof(TextBox)) as Style;
            this.Style = style;

            InputMethod.SetIsInputMethodEnabled(this, false);
            this.PreviewKeyDownAction += Texbox_PreviewKeyDownAction;
            this.PreviewTextInput += OnTextBoxPreviewTextInput;
        }
        private void Texbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (e.Text == ".")
            {
                // The selected span is removed before searching for a point, so a typed point that
                // replaces the existing one is accepted; with "1.5" fully selected, "." passes
                // because the remaining text is empty.
                if (box.Text.Remove(box.SelectionStart, box.SelectionLength).IndexOf('.') >= 0)
                {
                    e.Handled = true;
                }
            }
            else
            {
                if (formulas.isNumberic(e.Text) == false)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
