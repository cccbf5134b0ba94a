/*
 * A verification-code check shown inside a dialog window. When it loads, it puts focus in the code
 * box once. Clicking the check button compares the typed text with the expected code. On a match
 * it closes the parent window with DialogResult true. On a mismatch it raises
 * ShowTipMessageHandler, makes a new code and puts focus back in the input.
 */
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;
using Product.B2B.BaseControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    public partial class LocalSafetyAuthContent : UserControl
    {
        public LocalSafetyAuthContent()
        {
            InitializeComponent();
            this.Loaded += LocalSafetyAuthContent_Loaded;
        }

        private void LocalSafetyAuthContent_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so focus is set only on the first Loaded and not each
            // time the control is re-attached to the tree.
            this.Loaded -= LocalSafetyAuthContent_Loaded;
            this.verifyControl.SetVerifyInputBoxFocus();
        }

        protected void CheckBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var inputSafetyCodeText = this.verifyControl.VerifyControlText;
                var safetyCodeText = this.verifyControl.TargetVerifyText;
                // This is an exact, case-sensitive string comparison between the typed text and
                // the expected code.
                if (inputSafetyCodeText != safetyCodeText)
                {
                    ShowErrorMessage(@"请输入正确验证码");
                    // A failed attempt always replaces the code, so the same code cannot be
                    // retried.
                    this.verifyControl.UpdateVerifyNum();
                    this.verifyControl.SetVerifyInputBoxFocus();
                    return;
                }
                // Success is reported only through the window's DialogResult, which the caller
                // reads from ShowDialog.
                CloseWindow();
            }
            catch (Exception exception)
            {
                ShowErrorMessage("验证码校验失败:" + exception.Message);
            }
        }

        private void CloseWindow()
        {
            try
            {
                WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(this);
                if (parentWindow != null && parentWindow.IsVisible)
                {
                    // DialogResult can only be set on a window opened with ShowDialog; any
                    // exception is caught below and logged.
                    parentWindow.DialogResult = true;
                    parentWindow.Close();
                }
            }
            catch (Exception exception)
            {
                Logger.Error("CloseWindow Error " + exception.ToString(), true);
            }
        }

        private void ShowErrorMessage(string message)
        {
            try
            {
                WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(this);
                // Nothing is shown unless the control sits in a visible parent window, which is
                // also passed to the handler as the owner of the message.
                if (parentWindow != null && parentWindow.IsVisible)
                {
                    this.ShowTipMessageHandler?.Invoke(message, parentWindow);
                    this.verifyControl.SetVerifyInputBoxFocus();
                }
            }
            catch (Exception exception)
            {
                Logger.Error("ShowErrorMessage Error " + exception.ToString(), true);
            }
        }

        public event ShowTipMessageHandler ShowTipMessageHandler;
    }
}
