/*
 * The constructor fills the page with a DockPanel holding the widget created from the
 * IwencaiSelectedSecurities module. create_top_panel builds a 230-unit-high grid, docked at the
 * top, that holds three grids from create_selected_grid, one per column.
 */
namespace Product.Voyager
{
    using System.Windows.Controls;
    using System.Windows;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk;

    partial class IwencaiSelectedHomePage : WidgetLayout
    {
        int grid_count;
        public IwencaiSelectedHomePage()
        {
            var mp = new DockPanel();
            var widget = ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.IwencaiSelectedSecurities).CreateWidget();
            mp.Children.Add(widget);
            Content = mp;
        }

        private Grid create_top_panel()
        {
            var mp = new Grid();
            DockPanel.SetDock(mp, Dock.Top);
            mp.Height = 230;
            // Three equal star widths of 50 give each column one third of the width.
            mp.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(50, GridUnitType.Star)
            });
            mp.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(50, GridUnitType.Star)
            });
            mp.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(50, GridUnitType.Star)
            });
            // The first grid keeps the default column 0, and the other two are placed in columns 1
            // and 2.
            mp.Children.Add(create_selected_grid("今日关注", Blocks.today_focus_block));
            var hot = create_selected_grid("近期热点", Blocks.recent_focus_block);
            Grid.SetColumn(hot, 1);
            mp.Children.Add(hot);
            var jp = create_selected_grid("策略集锦", Blocks.jgc);
            Grid.SetColumn(jp, 2);
            mp.Children.Add(jp);
            return mp;
        }
    }
}
