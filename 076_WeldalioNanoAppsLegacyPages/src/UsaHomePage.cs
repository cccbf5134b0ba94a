/*
 * Builds the US market home page as a fixed grid, with three mini index charts (DJI, IXIC, SPX)
 * across the top row and three block tables below. Disabled 1-pixel splitters separate the cells.
 * Double-clicking a chart opens the quotation page for its security, and each chart's context menu
 * switches which of the three indices the chart shows. When the page becomes visible, it awaits an
 * operation switch and then shows or hides an embedded browser. A timer callback collapses that
 * browser, and closes a helper window, when they are visible but at most 5 pixels wide.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Core.Auth.V1;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class UsaHomePage : Grid, ITimerCallBackSettable
    {
        /// <summary>
        /// Embedded browser whose visibility follows the operation switch and VIP status. Every use
        /// checks it for null first.
        /// </summary>
        CefWinformBrowser OperationCefWinform;

        /// <summary>
        /// Maps each index to the header text of its context-menu item. OnContextOpening looks keys
        /// up with fresh Security instances, so lookups depend on Security equality.
        /// </summary>
        private Dictionary<Security, string> TempNameMap { get; } = new Dictionary<Security, string>()
        {
            { new Security(Markets.UsaIndex, "DJI"), "MarketViewPage.DJI" },
            { releated_securites.UsaIndexIXIC, "MarketViewPage.IXIC" },
            { releated_securites.UsaIndexSpx, "MarketViewPage.Spx" }
        };

        public UsaHomePage()
        {
            IsVisibleChanged += HandleUsaHomeVisibleChanged;
            this.SetBackgroundKey(BrushKeys.F1);
            // Columns alternate star and 1 pixel, so content columns 0, 2 and 4 share the width
            // equally, with dividers in columns 1 and 3. Rows follow the same pattern, with
            // content in rows 0 and 2 and a divider in row 1.
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Pixel) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Pixel) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Pixel) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });

            // The splitters are disabled, so they only draw the 1-pixel dividers and cannot resize
            // anything. The vertical ones span all rows, and the horizontal one spans all five
            // columns.
            var Splitter1 = new GridSplitter { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            var Splitter2 = new GridSplitter { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            var Splitter3 = new GridSplitter() { IsEnabled = false, FocusVisualStyle = null, Height = 1, HorizontalAlignment = HorizontalAlignment.Stretch };
            this.Children.Add(Splitter1);
            this.Children.Add(Splitter2);
            this.Children.Add(Splitter3);
            SetColumn(Splitter1, 1);
            SetColumn(Splitter2, 3);
            SetRowSpan(Splitter1, 3);
            SetRowSpan(Splitter2, 3);
            SetRow(Splitter3, 1);
            SetColumnSpan(Splitter3, 5);
            // Each chart is set to NoGroup and gets the shared context-menu handler, a fixed index
            // and a top-row cell. It is also hooked to the handler that reacts only to double
            // clicks.
            Widget DJI = Helpers.MakeChartNumber01(ChartGroupBarTypes.Mini);
            DJI.CastGroup = WidgetGroups.NoGroup;
            (DJI.Child as IMiniBarSettable).ContextMenuEventHandler = new RoutedEventHandler(OnContextOpening); ;
            (DJI as ISecuritySettable).Security = new Security(Markets.UsaIndex, "DJI");
            SetRow(DJI, 0);
            SetColumn(DJI, 0);
            DJI.MouseDown += OnHandleMouseDoubleClick;

            Widget IXIC = Helpers.MakeChartNumber01(ChartGroupBarTypes.Mini);
            IXIC.CastGroup = WidgetGroups.NoGroup;
            (IXIC.Child as IMiniBarSettable).ContextMenuEventHandler = new RoutedEventHandler(OnContextOpening); ;
            (IXIC as ISecuritySettable).Security = releated_securites.UsaIndexIXIC;
            SetRow(IXIC, 0);
            SetColumn(IXIC, 2);
            IXIC.MouseDown += OnHandleMouseDoubleClick;

            Widget Spx = Helpers.MakeChartNumber01(ChartGroupBarTypes.Mini);
            Spx.CastGroup = WidgetGroups.NoGroup;
            (Spx.Child as IMiniBarSettable).ContextMenuEventHandler = new RoutedEventHandler(OnContextOpening); ;
            (Spx as ISecuritySettable).Security = releated_securites.UsaIndexSpx;
            SetRow(Spx, 0);
            SetColumn(Spx, 4);
            Spx.MouseDown += OnHandleMouseDoubleClick;

            this.Children.Add(DJI);
            this.Children.Add(IXIC);
            this.Children.Add(Spx);

            // Bottom row holds one block table per content column. AddOperationToGrid targets the
            // same cell as the ETF table, row 2 column 4.
            AddSecurityNavitoGrid(Blocks.UsaZGG, this, 2, 0);
            AddSecurityNavitoGrid(Blocks.famous_usa_stock, this, 2, 2);
            AddSecurityNavitoGrid(Blocks.UsaETF, this, 2, 4);
            AddOperationToGrid(this, 2, 4);
        }

        /// <summary>
        /// This async void handler can be resumed after the page has been hidden, so IsVisible is
        /// checked again once the await returns.
        /// </summary>
        private async void HandleUsaHomeVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                bool isOpen = await OperationSwitches.Instance.IsOpen(OperationSwitches.USAOperationString,
                    1627, false);

                if (!IsVisible)
                {
                    return;
                }

                // The operation web page opens whenever the switch is on. The embedded browser is
                // shown only when the switch is on and the user is not a USA realtime VIP.
                if (isOpen)
                {
                    OperationSwitches.Instance.OpenOperationWeb(OperationSwitches.USAOperationString);
                }

                if (OperationCefWinform is not null)
                {
                    OperationCefWinform.Visibility = isOpen && !NewProtocol.CurrentToken.AuthPassport.IsUSARealtimeVip()
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
            }
        }

        void OnHandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // MouseDown fires on every click, and a ClickCount of 2 or more marks the second click
            // of a double click, so single clicks are ignored.
            if (e.ClickCount < 2)
            {
                return;
            }

            // The sender is the chart widget that carries the security. The handler goes to the
            // quotation page with that security, then runs the keyboard-elf command with the same
            // args on the main window.
            if (sender is ISecuritySettable widget)
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.new_security = widget.Security;
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                ((RoutedCommand)ConsoleCommands.keyboard_elf_result_cast.command).Execute(args, Application.Current.MainWindow);
            }
        }
        /// <summary>
        /// Puts a centered label showing the block's ShowKey above a security grid for that block.
        /// The grid has a 1-pixel top border, and the pair is placed at the given cell.
        /// </summary>
        private void AddSecurityNavitoGrid(Block id, Grid grid, int row, int col)
        {
            DockPanel dock1 = new DockPanel();
            Label l = new Label
            {
                Padding = new Thickness(0, 1, 0, 1),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center

            };
            l.set_ui_text(id.ShowKey);

            dock1.Children.Add(l);
            Widget wd = create_golobal_by_block_id(id);
            wd.BorderThickness = new Thickness(0, 1, 0, 0);
            wd.SetBorderBrushKey(BrushKeys.L1);
            dock1.SetBackgroundKey(BrushKeys.F3);
            var gr = add_title(dock1, wd);
            grid.Children.Add(gr);
            Grid.SetColumn(gr, col);
            Grid.SetRow(gr, row);
        }
        /// <summary>
        /// Both children dock Top, so the title keeps its own height. navi, as the last child,
        /// fills the rest under DockPanel's default LastChildFill.
        /// </summary>
        private DockPanel add_title(FrameworkElement title, Widget navi)
        {
            DockPanel dock = new DockPanel();
            dock.Children.Add(title);
            dock.Children.Add(navi);
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            return dock;
        }
        /// <summary>
        /// Timer callback: when the browser is visible yet at most 5 pixels wide, it is collapsed.
        /// A visible NoFrameWebWindow that is also at most 5 pixels wide is then closed. The main
        /// window must be an InstanceWindow for the lookup.
        /// </summary>
        public void TimerElapedCallBack()
        {
            if (OperationCefWinform != null && OperationCefWinform.IsVisible && OperationCefWinform.ActualWidth <= 5)
            {
                OperationCefWinform.Visibility = Visibility.Collapsed;

                if ((Application.Current.MainWindow as InstanceWindow).FindWindow("NoFrameWebWindow")
                    is WeldalioWindow weindow && weindow.IsVisible && weindow.ActualWidth <= 5)
                {
                    weindow.Close();
                }
            }
        }

        /// <summary>
        /// Creates a security grid widget in the InLayout group, bound to the given block.
        /// </summary>
        Widget create_golobal_by_block_id(Block id)
        {
            Widget wd = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            wd.CastGroup = WidgetGroups.InLayout;
            (wd as IBlockSettable).Block = id;
            (wd as IFunctionSettable).weldalio_func = weldalio_function.Name;
            (wd as IFunctionSettable).weldalio_func = weldalio_function.last_deal;
            return wd;
        }

        /// <summary>
        /// Rebuilds the menu each time it opens. The handler walks up from the placement target to
        /// the chart, lists the three indices, checks the one the chart shows, and on click sets
        /// that security on the chart.
        /// </summary>
        void OnContextOpening(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            var widget = FindVisualParent<ISecuritySettable>(contextMenu.PlacementTarget);
            if (widget == null)
            {
                return;
            }

            contextMenu.Items.Clear();

            foreach (var item in new List<Security>()
            {
                new Security(Markets.UsaIndex, "DJI"),
                releated_securites.UsaIndexIXIC,
                releated_securites.UsaIndexSpx
            })
            {
                MenuItem menuItem = new MenuItem();
                menuItem.set_header_text(TempNameMap[item]);
                contextMenu.Items.Add(menuItem);
                menuItem.IsChecked = widget.Security == item;
                // foreach gives each iteration its own item, so each menu entry's handler sets the
                // security of that entry.
                menuItem.Click += (s, e) =>
                {
                    widget.Security = item;
                };
            }
        }

        /// <summary>
        /// Tests obj itself before its ancestors, and returns null once it passes the visual root
        /// without a match.
        /// </summary>
        private T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                {
                    return obj as T;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
    }

}
