/*
 * Shows a single IwencaiSelectedSecurities widget docked in a panel. create_top_panel builds a
 * 230-pixel-high row of three equal columns, and each column holds a labelled security grid made
 * by create_selected_grid for one block. create_selected_grid uses the per-instance grid_count so
 * that the first grid it builds gets a different function from the later ones.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using CefSharp.WinForms;
using Weldalio.DataModel.Business;

namespace Product.B2B
{
    class IwencaiSelectedHomePage : UserControl
    {
        public IwencaiSelectedHomePage()
        {
            DockPanel main_panel = new DockPanel();
            Widget iwencai_grid = ModuleHost.CreateWidget(WidgetKeys.IwencaiSelectedSecurities);
            main_panel.Children.Add(iwencai_grid);
            Content = main_panel;
        }
        /// <summary>
        /// Counts the grids built by create_selected_grid on this instance and is never reset.
        /// </summary>
        int grid_count = 0;

        private Grid create_top_panel()
        {
            Grid main_panel = new Grid();
            DockPanel.SetDock(main_panel, Dock.Top);
            main_panel.Height = 230;
            main_panel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });
            main_panel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });
            main_panel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });

            main_panel.Children.Add(create_selected_grid("今日关注", Blocks.today_focus_block));
            var dock = create_selected_grid("近期热点", Blocks.recent_focus_block);
            Grid.SetColumn(dock, 1);
            main_panel.Children.Add(dock);
            dock = create_selected_grid("策略集锦", Blocks.jgc);
            Grid.SetColumn(dock, 2);
            main_panel.Children.Add(dock);
            return main_panel;
        }

        /// <summary>
        /// Builds a label docked on top of a SecurityGrid bound to the given block. The
        /// two_receiver_from_block_func set first is always replaced just below.
        /// </summary>
        private DockPanel create_selected_grid(string name, Block id)
        {
            DockPanel panel0 = new DockPanel();
            var grid_label = new Label() { Height = 25, Padding = new Thickness(6, 0, 0, 0), Content = name, VerticalContentAlignment = VerticalAlignment.Center };
            panel0.SetBackgroundKey(BrushKeys.Module);
            grid_label.Margin = new Thickness(2, 2, 0, 0);
            DockPanel.SetDock(grid_label, Dock.Top);
            panel0.Children.Add(grid_label);
            Widget grid0 = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (grid0 as IBlockSettable).block = id;
            (grid0 as IFunctionSettable).weldalio_func = weldalio_function.two_receiver_from_block_func;
            // On the first call, 0 > 0 is false, so the grid gets block_change_func and grid_count
            // becomes 1. Each later call sees a positive count and uses security_change_func.
            if (grid_count++ > 0)
            {
                (grid0 as IFunctionSettable).weldalio_func = weldalio_function.security_change_func;
            }
            else
            {
                (grid0 as IFunctionSettable).weldalio_func = weldalio_function.block_change_func;
            }
            grid0.CastGroup = WidgetGroups.InLayout;
            grid0.Margin = new Thickness(2, 0, 0, 2);
            grid0.BorderThickness = new Thickness(1, 0, 1, 1);
            DockPanel.SetDock(grid0, Dock.Top);
            panel0.Children.Add(grid0);
            return panel0;
        }
    }
}
