/*
 * Code-behind that loads the XAML-defined tip control whose Border, Txb and Btn Dialog.MsgShow
 * fills.
 */
using System.Windows.Controls;

namespace Weldalio.Sdk.Tip
{
    /// <summary>
    /// DialogControl.xaml 的交互逻辑
    /// </summary>
    public partial class DialogControl : UserControl
    {
        public DialogControl()
        {
            InitializeComponent();
        }
    }
}
