using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps
{
    public partial class HSTransactionAmountWidget
    {
        /// <summary>
        /// The pop-up shown while the mouse is over the turnover: the chart grid showing the given
        /// chart, on a blurred pane over the main window, 300 wide and 180 high.
        /// </summary>
        private static WeldalioPopUp MakeBlurryPopup(Widget chartgrid, DataAnalysis dataAnalysis)
        {
            (chartgrid as IDataAnalysisConfigurable).DataAnalysisTypes = new[] { dataAnalysis };
            chartgrid.SetBackgroundKey(BrushKeys.Transparent);
            var pane = new BlurryUserControl
            {
                Content = chartgrid,
                Width = 300,
                Height = 180,
                BorderThickness = new Thickness(0),
                BlurContainer = Application.Current.MainWindow.Content as UIElement,
            };
            pane.SetBackgroundKey(BrushKeys.F3);
            return new WeldalioPopUp { StaysOpen = true, IsOpen = false, Child = pane };
        }
    }
}
