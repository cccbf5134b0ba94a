/*
 * Bonds page that builds each tab's content only when that tab is first selected.
 * CreateTabItemContentByKey uses the tab's QuoteName to pick one of three layouts: a quote table
 * beside two stacked charts, a convertible-bond table under a block switch bar, or a Lumi
 * container. Table layouts are cached in _moduleGroupsManager by their Tag. Switching tabs, or the
 * page becoming visible, refreshes Bratenor info and sends a navigation message for the selected
 * tab. The block bar and its table share one tab item, so a radio change on the bar finds the
 * table in that tab and swaps its quote block.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using RecursiveLayouter = Weldalio.Sdk.RecursiveLayouter;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;

namespace Weldalio.NanoApps.LegacyPages;

public partial class BondsPage : UserControl, IClawBasePage
{
    /// <summary>
    /// Table setup for one tab: CreateTabItemContent matches TagName against the tab's docking
    /// name, builds a grid of Type sorted by SortField in SortOrder, then assigns Block to it.
    /// </summary>
    private class SecurityGridInfo(string tagName, GridBoardTypes type, QuoteField sortField, SortOrder sortOrder, Block block)
    {
        public string TagName = tagName;

        public GridBoardTypes Type = type;

        public QuoteField SortField = sortField;

        public SortOrder SortOrder = sortOrder;

        public Block Block = block;
    }
    
    /// <summary>
    /// Last tab named in a user-action message; comparing against it means reselecting the same tab
    /// pushes nothing.
    /// </summary>
    private DragTabItem _selectedDragTab;

    public string ClawPageName { get; set; }

    public SetableDragControl MainTab { get; set; }

    public string ClawEntryPrefix { get; set; }

    /// <summary>
    /// Acts only when the page becomes visible (NewValue true), never when it is hidden.
    /// </summary>
    private void BondsPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            this.IniBratenorInfo();
            WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
        }
    }

    private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectionChanged bubbles up from selectors nested inside tab content, so only events
        // raised by a TabControl are handled.
        if (e.Source is not TabControl)
        {
            return;
        }
        this.IniBratenorInfo();
        WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
        // Content is built on first selection only; later selections reuse it.
        if (MainTab.SelectedItem is SaveableDragTabItem saveableDragTabItem && saveableDragTabItem.Content == null)
        {
            CreateTabItemContentByKey(saveableDragTabItem);
        }

        if (IsVisible)
        {
            if (MainTab.SelectedItem is SaveableDragTabItem selectedTab && selectedTab != _selectedDragTab)
            {
                // On the first switch there is no previous header, so the pushed message is an
                // empty string; otherwise it names the old and new headers.
                string content = ((_selectedDragTab?.Header == null) ? "" : $"债券 Tab 切换：{_selectedDragTab.Header} -> {selectedTab.Header}");
                _selectedDragTab = selectedTab;
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(content, null);
            }
        }
    }

    /// <summary>
    /// Both children dock to the top, but LastChildFill lets the second one take all the space left
    /// under the bar.
    /// </summary>
    private DockPanel MakePanle(BlockThirdBar bar, UIElement ment)
    {
        DockPanel dockPanel = new()
        {
            LastChildFill = true
        };
        dockPanel.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
        dockPanel.AddChild(bar, Dock.Top);
        dockPanel.AddChild(ment, Dock.Top);
        return dockPanel;
    }

    private void InitLayout()
    {
        this.Init();
        // Debug window events are delivered on the UI thread to the page's IClawBasePage handler.
        LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
        MainTab.Init();
        foreach (SaveableDragTabItem saveableDragTabItem in MainTab.SaveableDragTabItems)
        {
            saveableDragTabItem.ResetEnable = false;
        }
    }

    /// <summary>
    /// Puts wid in a star-sized center column and splits a right column of right_column_length into
    /// two equal rows, chart1 above chart2.
    /// </summary>
    private RecursiveLayouter make_layouter(UIElement wid, Widget chart1, Widget chart2)
    {
        WidgetContainer upperContainer = new();
        upperContainer.HideHeader(false);
        upperContainer.SetSingleWidget(chart1, "", "", Visibility.Visible);
        WidgetContainer lowerContainer = new WidgetContainer();
        lowerContainer.HideHeader(false);
        lowerContainer.SetSingleWidget(chart2, "", "", Visibility.Visible);
        RecursiveLayouter recursiveLayouter = new RecursiveLayouter();
        List<RecursiveLayouter> columns = recursiveLayouter.DivideToChilds(Dock.Left, new GridLength(100.0, GridUnitType.Star), right_column_length);
        RecursiveLayouter orgnize_center = columns[0];
        RecursiveLayouter right = columns[1];
        List<RecursiveLayouter> rightRows = right.DivideToChildsAverage(Dock.Top);
        RecursiveLayouter orgnize_up = rightRows[0];
        RecursiveLayouter orgnize_down = rightRows[1];
        // Column index 2 of the root grid gets a 500-unit minimum width; the splitter handler
        // below saves the width of this same column.
        recursiveLayouter.ActualGrid.ColumnDefinitions[2].MinWidth = 500;
        // When a splitter drag ends, the width is stored rounded to whole units ("F0": 623.6
        // becomes "624") under "ChinaMarketWidth"; a zero width is not stored.
        right.Splitter.PreviewMouseLeftButtonUp += delegate
        {
            if (recursiveLayouter.ActualGrid.ColumnDefinitions[2].ActualWidth != 0.0)
            {
                WeldalioFunctionManager.instance.SetValue("ChinaMarketWidth", recursiveLayouter.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
            }
        };

        orgnize_center.SetContent(wid);
        orgnize_up.SetContent(upperContainer);
        orgnize_down.SetContent(lowerContainer);
        return recursiveLayouter;
    }

    /// <summary>
    /// Searches the bar's TargetTabItem for its first QuotationTableControl and switches that
    /// table's quote service to the block in args; if no table is found, nothing changes.
    /// </summary>
    private void SecondBarRadioChanged(object sender, BarEventArgs args)
    {
        if (sender is BlockThirdBar blockThirdBar)
        {
            QuotationTableControl quotationTableControl = blockThirdBar.TargetTabItem.FindLogicChildren<QuotationTableControl>().FirstOrDefault();
            if (quotationTableControl != null)
            {
                quotationTableControl.QuoteService.Block = args.block;
            }
        }
    }

    /// <summary>
    /// Only board type and sort vary between grids; the four flags are always the same.
    /// </summary>
    private static Widget create_security_grid_by_collection_id(GridBoardTypes type, QuoteField field, SortOrder order)
    {
        return WeldalioTableHelper.CreateTableWidget(type, field, order, true, false, true, false);
    }

    private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
    {
        // Returns at once when the tab already has content, so repeated calls never rebuild it.
        if (dragTabItem.Content != null)
        {
            return;
        }
        string dockingName = dragTabItem.QuoteName;
        FrameworkElement content = CreateTabItemContent(dockingName, dragTabItem);
        dragTabItem.Content = content;
    }

    /// <summary>
    /// Lookup order: a cached element whose Tag equals dockingName, then a SecurityGridInfo with
    /// that TagName, then the "Product.Convertible" tab, then names starting with ClawEntryPrefix.
    /// Anything else gets an empty FrameworkElement.
    /// </summary>
    protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
    {
        // Cleared first, so only the prefix branch leaves the tab marked as a Lumi item.
        dragTabItem.IsLumiItem = false;
        FrameworkElement tabItemContent = (from item in _moduleGroupsManager
                                           where item.Tag as string is { } b && string.Equals(dockingName, b)
                                           select item).FirstOrDefault();
        
        if (tabItemContent == null)
        {
            var info = _securityGridInfos.FirstOrDefault(item => item.TagName == dockingName);
            if (info is not null)
            {
                var grid = create_security_grid_by_collection_id(info.Type, info.SortField, info.SortOrder);
                tabItemContent = new ModuleGroupContentControl(make_layouter(grid,
                    Helpers.MakeChartNumber01(0), Helpers.MakeChartNumber02(0)));
                dragTabItem.Content = tabItemContent;
                (grid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = info.Block;
                _moduleGroupsManager.Add(tabItemContent);
            }
            else if (dockingName == "Product.Convertible")
            {
                BlockThirdBar blockThirdBar = new();
                blockThirdBar.RadioChanged += SecondBarRadioChanged;
                // Each of the five buttons switches the table to a different block.
                blockThirdBar.AddButtonMapping("Product.Convertible.SHSZ", BlockBarCommand.SwitchBlock, Blocks.kezhuan_bonds);
                blockThirdBar.AddButtonMapping("Product.Convertible.BeiJing", BlockBarCommand.SwitchBlock, Blocks.beijing_kezhuan_bonds);
                blockThirdBar.AddButtonMapping("Product.Convertible.NewThreeBoard", BlockBarCommand.SwitchBlock, Blocks.newthreeboard_kezhuan_bonds);
                blockThirdBar.AddButtonMapping("Product.Convertible.Delisting.ShenZhen", BlockBarCommand.SwitchBlock, Blocks.Delisting_Convertible_Bonds);
                blockThirdBar.AddButtonMapping("Product.Convertible.Delisting.NewThreeBoard", BlockBarCommand.SwitchBlock, Blocks.Delisting_Convertible_NewThreeBoard_Bonds);
                Widget grid = create_security_grid_by_collection_id(GridBoardTypes.ConvertibleQuote, QuoteFields.full_code, SortOrder.Ascending);
                tabItemContent = new ModuleGroupContentControl(make_layouter(MakePanle(blockThirdBar, grid),
                    Helpers.MakeChartNumber01(), Helpers.MakeChartNumber02()));
                // Content is assigned before TargetTabItem and the initial tag are set, so
                // SecondBarRadioChanged, which searches the tab's logical children, can reach the
                // table.
                dragTabItem.Content = tabItemContent;
                blockThirdBar.TargetTabItem = dragTabItem;
                blockThirdBar.SetTargetWeldalioThirdTag("Product.Convertible.SHSZ");
                _moduleGroupsManager.Add(tabItemContent);
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                // The part of the name after the prefix selects the container; with a prefix "X."
                // the name "X.Foo" asks for "Foo". These containers are not added to the cache.
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                tabItemContent = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
                dragTabItem.Content = tabItemContent;
            }
        }
        if (tabItemContent == null)
        {
            tabItemContent = new FrameworkElement();
            dragTabItem.Content = tabItemContent;
        }
        // The Tag holds dockingName so the cache lookup at the top of this method finds the
        // element again.
        tabItemContent.Tag = dockingName;
        return tabItemContent;
    }

    /// <summary>
    /// Built tab layouts, found again by their Tag.
    /// </summary>
    private readonly List<FrameworkElement> _moduleGroupsManager = [];
    private readonly List<SecurityGridInfo> _securityGridInfos = [];

    /// <summary>
    /// Width of the right chart column in make_layouter.
    /// </summary>
    private GridLength right_column_length;
    
}
