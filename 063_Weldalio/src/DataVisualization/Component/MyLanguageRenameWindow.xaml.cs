/*
 * Rename dialog bound to a MyLanguageRenameViewModel, which it exposes as RenameViewModel. On load
 * it takes its title from the view model and puts the caret at the end of the input. Confirming,
 * by button or by Enter, accepts only a trimmed name of 1 to 10 characters that also passes an
 * asynchronous content check, and then sets DialogResult to true. Otherwise the dialog stays open.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using System.Windows.Input;
using Weldalio.Sdk.ContentSecurity;

namespace Weldalio.DataVisualization.Component
{
    public partial class MyLanguageRenameWindow
    {
        public MyLanguageRenameWindow(MyLanguageRenameViewModel viewModel)
            : base(false)
        {
            RenameViewModel = viewModel;
            // The DataContext is assigned before InitializeComponent, so the bindings resolve
            // against the view model from the start.
            DataContext = RenameViewModel;
            InitializeComponent();
            Loaded += MyLanguageRenameWindow_Loaded;
        }

        private void MyLanguageRenameWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetTitleContent(RenameViewModel.TitleName);
            Title = RenameViewModel.TitleName;
            renameInput.Focus();
            // The caret goes to the end with nothing selected, ready for the user to extend the
            // current name.
            renameInput.SelectionStart = renameInput.Text.Length;
        }

        public MyLanguageRenameViewModel RenameViewModel { get; }

        private void renameCancelBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private async void renameConfirmBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The length is checked on the trimmed text, but the untrimmed text is what goes to
            // the content check.
            var length = renameInput.Text.Trim().Length;
            var result = length <= 10 && length > 0;
            if (result)
            {
                // The input box and the pair (0, 4) are passed to the content check along with the
                // text; the dialog closes only when the check returns true.
                result = await ContentSecurityTip.ContentSecurityTipAsync(SecurityAppId.MyLanguage, renameInput.Text, renameInput, new ValueTuple<double, double>(0, 4));
            }

            if (result)
            {
                DialogResult = true;
            }
        }

        private void renameInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && renameConfirmBtn.IsEnabled)
            {
                // Passing null for sender and arguments works because the handler reads neither.
                // If the confirm button is disabled, Enter does nothing.
                renameConfirmBtn_PreviewMouseLeftButtonDown(null, null);
            }
        }
    }
}
