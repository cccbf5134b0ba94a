using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Product.Voyager
{
    /// <summary>
    /// Text entry for the MCP tools' input and clear actions on a text box of the page.
    /// </summary>
    public static class TextInputService
    {
        /// <summary>
        /// Writes the text into the text box, the caret after it, as typing would leave it.
        /// </summary>
        public static void InputText(UIElement element, string text)
        {
            if (element is TextBox textBox)
            {
                textBox.Text = text ?? string.Empty;
                textBox.CaretIndex = textBox.Text.Length;
            }
            else
            {
                LoggerAi.Error($"InputText 元素不是文本框: {element?.GetType().Name}");
            }
        }

        /// <summary>
        /// Empties the text box.
        /// </summary>
        public static void ClearText(UIElement element)
        {
            if (element is TextBox textBox)
            {
                textBox.Clear();
            }
            else
            {
                LoggerAi.Error($"ClearText 元素不是文本框: {element?.GetType().Name}");
            }
        }
    }
}
