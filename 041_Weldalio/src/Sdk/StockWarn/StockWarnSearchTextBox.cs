/*
 * Keeps a placeholder text block that shows the localized PopTip text while InputBox is empty and
 * clears once the user types.
 */
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.StockWarn
{
    class StockWarnSearchTextBox : ContentControl
    {
        private string popTip;
        readonly TextBlock tip;

        /// <summary>
        /// PopTip holds the key passed to Languages.GetCurrentLanguageText, and setting it
        /// refreshes the tip at once.
        /// </summary>
        public string PopTip
        {
            get => popTip;
            set
            {
                popTip = value;
                tip.Text = Languages.GetCurrentLanguageText(PopTip, true);
            }
        }

        public TextBox InputBox { get; set; }

        private void InputBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            tip.Text = InputBox.Text.Length > 0 ? string.Empty : Languages.GetCurrentLanguageText(PopTip, true);
        }
    }
}
