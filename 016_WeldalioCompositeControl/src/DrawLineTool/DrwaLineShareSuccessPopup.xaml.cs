/*
 * Popup shown after a drawing line is shared. It binds to its own two text properties, opens the
 * community page for DrawLineShareHelper.CurrentSecurity when its text is clicked, and closes on
 * its own three seconds after it opens.
 */
using Weldalio.CompositeControl.DrawLineTool;
using Weldalio.Sdk;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl.DrawLineTool
{
    /// <summary>
    /// DrwaLineShareSuccessPopup.xaml 的交互逻辑
    /// </summary>
    public partial class DrwaLineShareSuccessPopup : Popup
    {
        public string FirstContent { get; set; }
        public string ButtonContent { get; set; }

        public DrwaLineShareSuccessPopup(string firstContent, string buttonContent)
        {
            InitializeComponent();
            FirstContent = firstContent;
            ButtonContent = buttonContent;
            // The properties are set before DataContext, so the XAML bindings read them then. As
            // plain auto-properties they do not report later changes.
            DataContext = this;
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsOpen = false;
            // The popup closes first, then the community page opens for the security last stored
            // by OpenDrawLineShareWindow.
            DrawLineShareHelper.OpenDrawLineCommunity(DrawLineShareHelper.CurrentSecurity);
        }

        private async void Popup_OpenedAsync(object sender, EventArgs e)
        {
            // The delay is 3000 ms; the popup also closes if it was already shut by a click.
            await Task.Delay(3000);
            this.IsOpen = false;
        }
    }
}
