/*
 * Builds two lazily cached popup panels, each hosting its own widget created with the DataAnalysis
 * key and set up for fixed analysis types. On first use, each popup property gets its widget
 * through the matching widget property and passes it to MakeBlurryPopup. That method sets the
 * analysis types, the chart template style, the cell margin, the layout and a transparent
 * background, then wraps the widget as the content of a blurred panel. Widgets and popups are
 * cached in static fields, so repeated reads return the same instances, and a widget property
 * returns the object already placed in its popup.
 */
using System.Windows;
using GalvoLin.Abstractions;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.controls
{
    public static class GridCellPopupHelper
    {
        static BlurryUserControl _rzrqPopup;
        static BlurryUserControl _lgtPopup;

        public static BlurryUserControl RzrqPopup
        {
            get
            {
                if (_rzrqPopup is null)
                {
                    // Two analysis types, so this popup gets the Resize(1, 2) layout and a height
                    // of 2 × 180 = 360.
                    _rzrqPopup = MakeBlurryPopup(RzrqWidget,
                        DataAnalysis.FinancingBalance,
                        DataAnalysis.FinancingNet);
                }

                return _rzrqPopup;
            }
        }
        public static Widget RzrqWidget
        {
            get
            {
                if (_rzrqWidget is null)
                {
                    _rzrqWidget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                }
                return _rzrqWidget;
            }
        }
        static Widget _rzrqWidget;

        public static BlurryUserControl LgtPopup
        {
            get
            {
                if (_lgtPopup is null)
                {
                    // A single analysis type skips the resize and gives a height of 180.
                    _lgtPopup = MakeBlurryPopup(LgtWidget, DataAnalysis.LgtCumulative);
                }

                return _lgtPopup;
            }
        }
        public static Widget LgtWidget
        {
            get
            {
                if (_lgtWidget is null)
                {
                    _lgtWidget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                }
                return _lgtWidget;
            }
        }
        static Widget _lgtWidget;

        /// <summary>
        /// The widget must implement IDataAnalysisConfigurable, and its charts must implement
        /// ITemplateConfiguarable, or the casts throw.
        /// </summary>
        static BlurryUserControl MakeBlurryPopup(Widget chartgrid, params DataAnalysis[] dataAnalysis)
        {
            ((IDataAnalysisConfigurable)chartgrid).DataAnalysisTypes = dataAnalysis;
            foreach (var ch in ((IDataAnalysisConfigurable)chartgrid).Charts)
            {
                ((ITemplateConfiguarable)ch).TemplateStyle = TemplateStyle.Default;
            }
            ((IDataAnalysisConfigurable)chartgrid).CellMargin = new GridLength(4);
            // Only a count of exactly two calls Resize(1, 2); any other count keeps the widget's
            // existing layout.
            if (dataAnalysis.Length == 2)
            {
                ((IDataAnalysisConfigurable)chartgrid).Resize(1, 2);
            }
            chartgrid.SetBackgroundKey(BrushKeys.Transparent);

            // popup panel
            var pop = new BlurryUserControl
            {
                Width = 300,
                Height = dataAnalysis.Length * 180,
            };
            // The panel width stays 300 while its height grows by 180 per analysis type.
            pop.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            pop.BorderThickness = new Thickness(0);
            pop.Magnification = 0.25;
            pop.BlurRadius = 5;
            pop.Content = chartgrid;
            return pop;
        }
    }
}
