/*
 * A window that cannot be resized, is left out of the taskbar and is centred on the application's
 * main window, which owns it. Its constructor builds a context menu with four cell-style items,
 * each given its header text through set_header_text, and a separator before the show-digit item.
 * It then applies the smaller font size key and opens the menu immediately. No click handlers are
 * attached in this class.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.LineUp;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.LineUp
{
    public class GridHeaderVisualWindow : WeldalioWindow
    {
        private MenuItem HistogramMenuItem = new MenuItem { VerticalContentAlignment = VerticalAlignment.Center };
        private MenuItem DigitalHistogramMenuItem = new MenuItem { VerticalContentAlignment = VerticalAlignment.Center };
        private MenuItem HeatMapMenuItem = new MenuItem { VerticalContentAlignment = VerticalAlignment.Center };
        private MenuItem DefaultMapMenuItem = new MenuItem { VerticalContentAlignment = VerticalAlignment.Center };

        private ContextMenu VisualMenu = new ContextMenu();

        public GridHeaderVisualWindow() : base(false, false)
        {
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Application.Current.MainWindow must already exist, because it becomes the owner the
            // window is centred on.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            HistogramMenuItem.set_header_text("GridHeader.HeatMap");
            DigitalHistogramMenuItem.set_header_text("GridHeader.DigitalHistogram");
            HeatMapMenuItem.set_header_text("GridHeader.Histogram");
            DefaultMapMenuItem.set_header_text("GridHeader.ShowDigit");

            Separator visualSep = new Separator();

            VisualMenu.Items.Add(HistogramMenuItem);
            VisualMenu.Items.Add(DigitalHistogramMenuItem); ;
            VisualMenu.Items.Add(HeatMapMenuItem);
            VisualMenu.Items.Add(visualSep);
            VisualMenu.Items.Add(DefaultMapMenuItem);
            VisualMenu.SetFontSizeKey("FontSize.Smaller");

            // The menu is opened as part of construction, so creating the window is enough to show
            // it.
            VisualMenu.IsOpen = true;
        }

    }
}
