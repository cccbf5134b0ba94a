/*
 * Overrides CreateL1Layout so the trading details plugin shows a stretched background image with
 * the TradeDetail.Tip text. PluginMask builds the content for the current role.
 */
namespace Product.B2B
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.Sdk.ModuleModel;

    internal class TransactionDetailsB2BMTPlugin : TransactionDetailsMTPlugin
    {
        public TransactionDetailsB2BMTPlugin(PluginDirectorBase directory) : base(directory, "") { }

        protected override UserControl CreateL1Layout()
        {
            var box = new UserControl();
            box.SetDefaultFontConfig();
            box.Content = PluginMask.GenerateCurrentRoleElement(() =>
            {
                // The image path is the app base directory concatenated with _tradeDetailBkImage.
                // It is then made into an absolute Uri for the BitmapImage.
                string tradeDetatilImage = System.AppDomain.CurrentDomain.BaseDirectory + _tradeDetailBkImage;
                return (element: (UIElement)new Image()
                {
                    Stretch = System.Windows.Media.Stretch.Fill,
                    Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(tradeDetatilImage))
                }, text: "TradeDetail.Tip");
            });
            return box;
        }
    }
}
