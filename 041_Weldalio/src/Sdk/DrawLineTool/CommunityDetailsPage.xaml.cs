/*
 * Popup that shows two texts bound to its own properties and opens the community through
 * DrawLineShareHelper.OpenDrawLineCommunity when its text is clicked. It also closes itself three
 * seconds after each opening.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.DrawLineTool
{
    /// <summary>
    /// DrwaLineShareSuccessPopup.xaml 的交互逻辑
    /// </summary>
    public partial class DrwaLineShareSuccessPopup : System.Windows.Controls.Primitives.Popup
    {
        public string FirstContent { get; set; }
        public string ButtonContent { get; set; }
        public DrwaLineShareSuccessPopup(string firstContent, string buttonContent)
        {
            InitializeComponent();
            this.FirstContent = firstContent;
            this.ButtonContent = buttonContent;
            // DataContext is set after both properties are assigned, so bindings read the
            // constructor values; the properties raise no change notice later.
            this.DataContext = this;
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsOpen = false;
            DrawLineShareHelper.OpenDrawLineCommunity(DrawLineShareHelper.CurrentSecurity);
        }

        /// <summary>
        /// Example: an open at 0 s sets version 1 and a reopen at 2 s sets 2. At 3 s the first
        /// delay sees 1 ≠ 2 and does nothing; at 5 s the second closes the popup.
        /// </summary>
        private int _openVersion;

        private async void Popup_OpenedAsync(object sender, System.EventArgs e)
        {
            // Closes itself 3 s after each open. Only the delay of the latest open closes the popup.
            int version = ++_openVersion;
            await System.Threading.Tasks.Task.Delay(3000);
            if (version == _openVersion)
                IsOpen = false;
        }
    }

}
