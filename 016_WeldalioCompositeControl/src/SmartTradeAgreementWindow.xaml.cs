/*
 * A fixed-size risk-notice dialog, centered on screen, with the given owner and no maximize or
 * minimize buttons. Agree sets DialogResult to true, while both refuse buttons set it to false.
 * Under ShowDialog, setting DialogResult closes the window and returns that value.
 */
using Weldalio.UI.Controls;
using System.Windows;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// SmartTradeAgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SmartTradeAgreementWindow : TradeWindow
    {
        public SmartTradeAgreementWindow(bool isAgree, Window ownerWindow)
            : base(true)
        {
            InitializeComponent();
            HideMaxAndMinBtn();
            Owner = ownerWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetTitleContent("智能交易风险提示");
        }

        private void btnAgree_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnRefuse_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnUnAgree_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
