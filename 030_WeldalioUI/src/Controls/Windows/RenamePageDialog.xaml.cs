/*
 * Dialog body for renaming a page, accepting names of 1 to 8 characters. UpdateValidationState
 * runs on load, on every text change and when PageName is set. It enables the confirm button only
 * for valid lengths and colours the box and the character counter. Enter confirms only a valid
 * name and otherwise shows a tip, Escape cancels, and both paths set DialogResult on the hosting
 * Window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.UI.Controls.Windows
{
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    public partial class RenamePageDialog : Border
    {
        public RenamePageDialog()
        {
            InitializeComponent();
            Loaded += RenamePageDialog_Loaded;
            BorderExtension.SetBackgroundKey(this,BrushKeys.Gray2);
        }

        public string PageName
        {
            get => NameTextBox.Text;
            set
            {
                NameTextBox.Text = value;
                UpdateValidationState();
            }
        }

        private void RenamePageDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus plus SelectAll lets typing replace the existing name at once.
            NameTextBox.Focus();
            NameTextBox.SelectAll();
            UpdateValidationState();
        }

        private void ShowTip()
        {
            ClawTipManager.Show(Application.Current.MainWindow,
                              TipPlacement.Top,
                              "Claw.EmptyPageName");

           
        }

        private void NameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The length is checked here as well as through the button's IsEnabled, because
                // the Enter path calls ConfirmButton_Click directly and would bypass a disabled
                // button.
                if (string.IsNullOrEmpty(NameTextBox.Text) || NameTextBox.Text.Length > 8)
                {
                    ShowTip();
                    e.Handled = true;
                    return;
                }
                else
                {
                    // The text box is passed as sender; Window.GetWindow finds the same hosting
                    // window from it.
                    ConfirmButton_Click(sender, e);
                }
            }
            else if (e.Key == Key.Escape)
            {
                CancelButton_Click(sender, e);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(sender as DependencyObject);
            window!.DialogResult = false;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(sender as DependencyObject);
            window!.DialogResult = true;
        }
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateValidationState();
        }

        private void UpdateValidationState()
        {
            bool isOverLength = NameTextBox.Text.Length > 8;
            // Example: "Layout01" has 8 characters, so confirm is enabled and the counter turns
            // C4. "Layout012" has 9, so confirm is disabled and the box turns Red5.
            ConfirmButton.IsEnabled = !string.IsNullOrEmpty(NameTextBox.Text) && !isOverLength;

            // 更新TextBox状态
            if (isOverLength)
            {
                NameTextBox.SetResourceReference(TextBoxBase.BorderBrushProperty,BrushKeys.Red5);
                NameTextBox.SetResourceReference(TextBoxBase.ForegroundProperty,BrushKeys.Red5);
            }
            else
            {
                // ClearValue drops the red resource references so the style's own brushes apply
                // again.
                NameTextBox.ClearValue(TextBoxBase.BorderBrushProperty);
                NameTextBox.ClearValue(TextBoxBase.ForegroundProperty);
            }



            // 更新TextCount颜色
            if (NameTextBox.Template?.FindName("tip", NameTextBox) is TextBlock textCount)
            {
                TextBlockExtension.SetForegroundKey(textCount,
                    NameTextBox.Text.Length == 8 ? BrushKeys.C4 : BrushKeys.C2);
            }
        }
    }
}
