/*
 * A dialog reports its result through one callback. The close element and the cancel button both
 * pass false, and the save button passes true. If no handler is assigned, clicks do nothing.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.Config
{
    public partial class ConfirmDialog : UserControl
    {
        public Action<bool> OnSaveHandle { get; set; }

        public ConfirmDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handles a mouse-button event rather than a routed click, so the close element is
        /// not bound to a Button's Click.
        /// </summary>
        private void OnCloseBtnClick(object sender, MouseButtonEventArgs e)
        {
            OnSaveHandle?.Invoke(false);
        }

        private void OnCancleBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            OnSaveHandle?.Invoke(false);
        }

        private void OnSaveBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            OnSaveHandle?.Invoke(true);
        }
    }
}
