/*
 * Runs the global market page as a tab strip whose tab contents are built only when a tab is first
 * selected. On each selection while visible, the page sends navigation for the selected tab and
 * reports a tab-switch action. The "Product.GlobalIndex" key builds a five-by-five grid holding
 * six quote tables and three news boxes, separated by 1-pixel dividers. That grid is cached in
 * _moduleGroupsManager and found again by its Tag. Keys starting with ClawEntryPrefix instead get
 * a container from LumiWidgetContainerManager. CreateGrids must run after MainTab is assigned,
 * because it initializes MainTab and its saveable tabs.
 */
using CefSharp.DevTools.Page;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core.Interfaces;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class GlobalMarketPage : WidgetLayout, IMcpCapabilityProvider,IClawBasePage
    {
        /// <summary>
        /// 页面名称，用于CLAW CBAS打点
        /// </summary>
        public string ClawPageName { get; set; }
        /// <summary>
        /// Source of the selected tab, both for navigation reporting and for lazy content creation.
        /// </summary>
        public SetableDragControl MainTab { get; set; }
        public string ClawEntryPrefix { get; set; }

        #region Fields

        /// <summary>
        /// Already-built tab contents, each matched to a key through its string Tag.
        /// </summary>
        private readonly List<FrameworkElement> _moduleGroupsManager;
        /// <summary>
        /// Last tab reported as selected; supplies the "from" header of the next switch message.
        /// </summary>
        private DragTabItem _selectedDragTab;

        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside tab contents, such as lists and
            // combo boxes, so only the tab control's own changes are handled.
            if (!(e.Source is TabControl))
                return;

            if (IsVisible)
            {
                ClawBasePageExtensions.IniBratenorInfo(this);
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, isPush: true);
            }

            // Content is created even while the page is hidden, so the tab has content once it is
            // shown.
            if (MainTab.SelectedItem is SaveableDragTabItem saveableDragTabItem && saveableDragTabItem.Content == null)
            {
                CreateTabItemContentByKey(saveableDragTabItem);
            }
            if (IsVisible)
            {
                if (MainTab.SelectedItem is SaveableDragTabItem newTab && newTab != _selectedDragTab)
                {
                    // On the first reported switch there is no previous header, so an empty action
                    // string is pushed.
                    var action = (_selectedDragTab?.Header == null)
                        ? $""
                        : $"环球 Tab 切换：{_selectedDragTab.Header} -> {newTab.Header}";
                    // Updated before the push, so the same tab is not reported twice in a row.
                    _selectedDragTab = newTab;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(action, this);
                }
            }
        }

        /// <summary>
        /// Does nothing if the tab already has content. Otherwise it uses the tab's QuoteName as
        /// the key for building the content.
        /// </summary>
        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        { 
            if (dragTabItem.Content != null) 
            { 
                return; 
            } 
            string dockingName = dragTabItem.QuoteName; 
            FrameworkElement frameworkElement = CreateTabItemContent(dockingName, dragTabItem);
            dragTabItem.Content = frameworkElement;           
        }
        /// <summary>
        /// Resolves content in this order: a cached element whose Tag equals the key, then the
        /// key-specific builder, then an empty FrameworkElement. The result is assigned to the tab
        /// and tagged with the key before it is returned.
        /// </summary>
        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        { 
            dragTabItem.IsLumiItem = false;
            var frameworkElement = _moduleGroupsManager.FirstOrDefault(item => 
                item.Tag is string tag && string.Equals(dockingName, tag));
            // The cached global grid is reused if present, so the grid is built at most once.
            if (dockingName == "Product.GlobalIndex")
            {
                frameworkElement ??= create_globalpage(); 
            }
            else if(dockingName.StartsWith(ClawEntryPrefix)) 
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                // The prefix is stripped before the lookup: with a 5-character prefix, the
                // container is requested by the key's characters from index 5 onward.
                frameworkElement = LumiWidgetContainerManager.GetInstance().GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
            }
            // A placeholder keeps Content non-null for unknown keys, so the tab is not rebuilt on
            // every later selection.
            frameworkElement ??= new FrameworkElement(); 
            dragTabItem.Content = frameworkElement; 
            frameworkElement.Tag = dockingName; 
            return frameworkElement; 
        }  
        /// <summary>
        /// Initializes the page, subscribes to the debug-window event on the UI thread, then
        /// initializes MainTab. Reset is turned off for every saveable tab, so tabs are not reset.
        /// </summary>
        private void CreateGrids()
        { 
            ClawBasePageExtensions.Init(this);
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, 
                ((IClawBasePage)this).OnLumiDebugWindowEvent, 
                Weldalio.EventAggragetor.Abstraction.ThreadOption.UIThread);
            MainTab.Init();
            foreach (var saveableTabItem in MainTab.SaveableDragTabItems)
            {
                saveableTabItem.ResetEnable = false;
            }
        }

        /// <summary>
        /// The page exposes no MCP tools.
        /// </summary>
        public string[] GetMcpTools()
        {
            return Array.Empty<string>();
        }


        #endregion Functions

        #region Functions

        /// <summary>
        /// Builds a quote table of local securities with no sort order and assigns it the given
        /// block. Being virtual, it lets derived pages supply a different table.
        /// </summary>
        protected virtual Widget create_golobal_by_block_id(Block id)
        {
            var w = WeldalioTableHelper.CreateTableWidget(GridBoardTypes.Quote, QuoteFields.LocalSecurities, SortOrder.None, true, false, false);
            (w as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = id;
            return w;
        }

        /// <summary>
        /// Both children are docked to the top, but the DockPanel's last child fills the remaining
        /// space by default, so navi takes all the height below the title.
        /// </summary>
        private DockPanel add_title(FrameworkElement title, Widget navi)
        {
            DockPanel dockPanel = new DockPanel();
            dockPanel.Children.Add(title);
            dockPanel.Children.Add(navi);
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            dockPanel.SetBackgroundKey(BrushKeys.F3);
            return dockPanel;
        }

        private Widget create_news_box(List<InfoType> list_info_type)
        {
            var w = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            (w as IInfoTypeSettable).SetInfoTypes(list_info_type);
            return w;
        }

        /// <summary>
        /// Columns and rows 0, 2 and 4 share space equally; 1 and 3 are 1 pixel wide and hold the
        /// dividers.
        /// </summary>
        private Grid create_globalpage()
        {
            Grid grid = new Grid();
            grid.SetBackgroundKey(BrushKeys.F1);
            
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The splitters are disabled, so they serve only as fixed 1-pixel lines and cannot be
            // dragged.
            GridSplitter glsp1 = new GridSplitter { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            GridSplitter glsp2 = new GridSplitter { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            GridSplitter glsp3 = new GridSplitter
            {
                IsEnabled = false, FocusVisualStyle = null, Height = 1,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            GridSplitter glsp4 = new GridSplitter
            {
                IsEnabled = false, FocusVisualStyle = null, Height = 1,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            grid.Children.Add(glsp1);
            grid.Children.Add(glsp2);
            grid.Children.Add(glsp3);
            grid.Children.Add(glsp4);
            // The vertical dividers sit in columns 1 and 3 and span all five rows. The horizontal
            // ones sit in rows 1 and 3 and span all five columns.
            Grid.SetColumn(glsp1, 1);
            Grid.SetColumn(glsp2, 3);
            Grid.SetRowSpan(glsp1, 5);
            Grid.SetRowSpan(glsp2, 5);
            Grid.SetRow(glsp3, 1);
            Grid.SetRow(glsp4, 3);
            Grid.SetColumnSpan(glsp3, 5);
            Grid.SetColumnSpan(glsp4, 5);
            AddSecurityNavitoGrids(grid);
            // News boxes fill column 4, at rows 0, 2 and 4. Quote tables take columns 0 and 2.
            AddNewsBoxtoGrid(new List<InfoType> { InfoType.GlobalNews }, grid, 0, 4);
            AddNewsBoxtoGrid(new List<InfoType> { InfoType.ZLHYNews }, grid, 2, 4);
            AddNewsBoxtoGrid(new List<InfoType> { InfoType.ZLHGNews }, grid, 4, 4);
            
            // Cached so that CreateTabItemContent finds the grid by Tag instead of building it
            // again.
            _moduleGroupsManager.Add(grid);
            return grid;
        }

        /// <summary>
        /// Places six blocks in a three-row, two-column pattern: for example, Europe goes to row 2,
        /// column 0 and Asia to row 0, column 2.
        /// </summary>
        protected virtual void AddSecurityNavitoGrids(Grid grid)
        {
            AddSecurityNavitoGrid(Blocks.GolbalUsa, grid, 0, 0);
            AddSecurityNavitoGrid(Blocks.GolbalAsia, grid, 0, 2);
            AddSecurityNavitoGrid(Blocks.GolbalEurope, grid, 2, 0);
            AddSecurityNavitoGrid(Blocks.GolbalBigChina, grid, 2, 2);
            AddSecurityNavitoGrid(Blocks.GolbalShangping, grid, 4, 0);
            AddSecurityNavitoGrid(Blocks.GolbalExrate, grid, 4, 2);
        }

        private void AddNewsBoxtoGrid(List<InfoType> list_info_type, Grid grid, int row, int col)
        {
            DockPanel dockPanel = new DockPanel();
            Label groupTitle = new Label
            {
                Padding = new Thickness(0, 1, 0, 1),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // Each matching type overwrites the title, so a list containing several types keeps
            // the title of the last matching check.
            if (list_info_type.Contains(InfoType.GlobalNews))
                groupTitle.set_ui_text("Product.Global");
            if (list_info_type.Contains(InfoType.ZLHYNews))
                groupTitle.set_ui_text("Product.InterFinanceEconomics");
            if (list_info_type.Contains(InfoType.ZLHGNews))
                groupTitle.set_ui_text("Product.EconomicData");
            dockPanel.Children.Add(groupTitle);

            var newsBox = create_news_box(list_info_type);

            DockPanel title = add_title(dockPanel, newsBox);

            grid.Children.Add(title);
            Grid.SetColumn(title, col);
            Grid.SetRow(title, row);
        }

        protected void AddSecurityNavitoGrid(Block id, Grid grid, int row, int col)
        {
            DockPanel dockPanel = new DockPanel();
            Label groupTitle = new Label
            {
                Padding = new Thickness(0, 1, 0, 1),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // The title text is looked up through the block's ShowKey.
            groupTitle.set_ui_text(id.ShowKey);
            dockPanel.Children.Add(groupTitle);
            var w = create_golobal_by_block_id(id);
            // A 1-pixel top border separates the table from its title.
            w.BorderThickness = new Thickness(0, 1, 0, 0);
            w.SetBorderBrushKey(BrushKeys.L1);

            DockPanel title = add_title(dockPanel, w);

            grid.Children.Add(title);
            Grid.SetColumn(title, col);
            Grid.SetRow(title, row);
        }

        /// <summary>
        /// Reports navigation again when the page becomes visible, because selection changes made
        /// while it was hidden are not reported.
        /// </summary>
        private void GlobalMarketPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ClawBasePageExtensions.IniBratenorInfo(this);
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, isPush: true);
            }
        }

        #endregion Functions
    }
}
