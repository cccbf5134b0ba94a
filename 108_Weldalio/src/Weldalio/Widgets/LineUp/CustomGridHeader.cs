/*
 * A DataGrid column header for a column whose Field is kept in Tag, with sort, filter and "more"
 * toggle buttons and an optional summary chart. OnApplyTemplate finds the named template parts and
 * wires their events. The Loaded handler then lays out the icons and sets the filter button state,
 * so it relies on those parts having been found. A header click sorts through the grid-to-header
 * interface when online and through the sort manager otherwise, while the sort button always uses
 * the sort manager. The more button opens a context menu whose cell-style items store a
 * VisualMenuType for the field, request or drop peak values and refresh the grid.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.DataToChart;
using Weldalio.Sdk.LineUp;
using Weldalio.UI.Attach;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// 继承DataGridColumnHeader，增自定义表头动态筛选按钮逻辑
    /// </summary>
    public partial class CustomGridHeader : DataGridColumnHeader
    {
        /// <summary>
        /// Read only when the template is applied, to choose the sort button's icon; changing it
        /// later does not choose the icon again.
        /// </summary>
        public SortType GridHeaderSortType;                      // 表头上的排序类型
        /// <summary>
        /// Read each time the more menu is built, to enable its filter item; it does not show or
        /// hide the filter button itself.
        /// </summary>
        public bool FilterBtnVisible = false;                    // 筛选是否显示
        /// <summary>
        /// Read each time the more menu is built, to enable the cell style submenu.
        /// </summary>
        public bool VisualBtnVisible = false;                    // 视图是否显示
        /// <summary>
        /// Read in the Loaded handler. Left puts the name grid in column 0 and the icon panel in
        /// column 1, and moves the filter and sort buttons into the content panel; any other value
        /// swaps the two columns.
        /// </summary>
        public HorizontalAlignment IconsHorizontal = HorizontalAlignment.Center; // 表头Icon是否靠左
        public HistogramType HistogramType;  // 直方图类型
        public StackPanel VisualPanel;       // 直方图面板
        public StackPanel ContentPanel;      // 表头内容面板
        public StackPanel IconPanel;         // 表头Icon面板
        public Grid HeaderGridPanel;         // 表头面板
        public Grid HeaderGrid;         // 表头名字Grid
        /// <summary>
        /// Histogram and GraphCanvas are placed in the visual panel only if assigned before the
        /// template is applied; if both are set, only Histogram is added.
        /// </summary>
        public GridHeaderHistogram Histogram;        // 表头直方图
        public GridHeaderGraph GraphCanvas;          // 表头折线图

        // 按钮状态
        public bool SortBtnChecked = false;          // 排序按钮打开
        /// <summary>
        /// Supplies the online flag, the sort, filter and visual managers, peak value requests,
        /// grid refresh and the page block used by the handlers.
        /// </summary>
        private IGridManagerFunc _gridManagerFunc;
        private ISecuritiesGridToHeader _securitiesGridToHeader;


        /// <summary>
        /// Set in OnApplyTemplate from the template child with the matching Name; it stays null if
        /// no such child exists.
        /// </summary>
        public ToggleButton FilterSvgButton { get; private set; } // 表头筛选按钮
        public ToggleButton SortSvgButton { get; private set; }  //表头排序按钮
        public ToggleButton MoreSvgButton { get; private set; } // 表头更多设置按钮

        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomGridHeader(Field field, IGridManagerFunc gridManagerFunc, ISecuritiesGridToHeader securitiesGridToHeader)
        {
            // FindResource throws when "CustomHeaderStyle" cannot be resolved, so that style must
            // be reachable from this element.
            Style = FindResource("CustomHeaderStyle") as Style;
            // The menus and handlers read this back with "as Field", and InitFilterBtnVisible
            // dereferences it, so Tag must keep holding a non-null Field.
            Tag = field;
            _gridManagerFunc = gridManagerFunc;
            _securitiesGridToHeader = securitiesGridToHeader;
            // Layout and filter state wait for Loaded, because they touch parts that
            // OnApplyTemplate looks up.
            Loaded += CustomGridHeaderLoaded;
            Click += CustomGridHeader_Click;
        }

        private void CustomGridHeader_Click(object sender, RoutedEventArgs e)
        {
            // Only clicks over the name panel sort. HeaderGridPanel must have been found in the
            // template before any click arrives.
            if (HeaderGridPanel.IsMouseOver)
            {
                GridHeaderSort();
            }
        }

        // OnApplyTemplate:在控件模板创建完毕时调用。
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each step matches visual children by Name. If several children share a name, each
            // one is wired, and the last one found is the one kept.
            InitGridHeaderGrid();
            InitGridHeaderToggleButton();
            InitGridHeaderStackPanel();
        }

        /// <summary>
        /// 初始化表头中所有的ToggleButton.
        /// </summary>
        private void InitGridHeaderToggleButton()
        {
            // 找出所有的ToggleButton
            List<ToggleButton> childrens = UIExtension.FindVisualChildren<ToggleButton>(this).ToList();
            foreach (ToggleButton children in childrens)
            {
                if (children.Name == MoreBtnName)
                {
                    MoreSvgButton = children;
                    // The more and filter buttons carry the same Field as the header.
                    MoreSvgButton.Tag = Tag;
                    MoreSvgButton.Click += MoreSvgButton_Click;
                }
                else if (children.Name == SortBtnName)
                {
                    SortSvgButton = children;
                    SortSvgButton.IsChecked = SortBtnChecked;
                    // The sort reacts on the press through PreviewMouseDown, where the handler can
                    // also stop the press from going further.
                    SortSvgButton.PreviewMouseDown += SortSvgButton_PreviewMouseDown;
                    // Example: Descending gives the DescendResName icon, and any other value,
                    // Ascending included, gives AlphabeticalDescendResName.
                    string resourceKey = GridHeaderSortType == SortType.Descending ? DescendResName : AlphabeticalDescendResName;
                    SortSvgButton.SetResourceReference(WeldalioIconElement.GeometryProperty, resourceKey);
                }
                else if (children.Name == FilterBtnName)
                {
                    FilterSvgButton = children;
                    FilterSvgButton.Tag = Tag;
                    FilterSvgButton.Click += FilteringBtn_Click;
                    FilterSvgButton.SetResourceReference(WeldalioIconElement.GeometryProperty, FilterResName);
                }
            }
        }

        private void GridHeaderSort()
        {
            // Online, the header itself goes to the grid-to-header interface. Offline, the sort
            // button goes to the sort manager, the same call its own press makes.
            if (_gridManagerFunc.IsOnline)
            {
                _securitiesGridToHeader.HandleClickColumnSorting(this);
            }
            else
            {
                _gridManagerFunc.GridHeaderSortManager.SecurityGridSorting(SortSvgButton);
            }
        }

        /// <summary>
        /// 初始化表头Grid。
        /// </summary>
        private void InitGridHeaderGrid()
        {
            List<Grid> childrens = UIExtension.FindVisualChildren<Grid>(this).ToList();
            foreach (Grid children in childrens)
            {
                if (children.Name == HeaderGridName)
                {
                    HeaderGrid = children;
                    continue;
                }

                // This panel's name is a literal here, not one of the name constants.
                if (children.Name != "HeaderGridPanel")
                    continue;

                HeaderGridPanel = children;
                // The QuoteFields.zero column keeps its panel but gets no tooltip and no hover
                // handlers, so hovering never reveals its more and sort buttons.
                if (QuoteFields.zero.Equals(Tag as Field))
                    continue;

                HeaderGridPanel.set_text_tooltip("GridHeader.EditHeaderTooptip");
                HeaderGridPanel.MouseEnter += Ctrl_MouseEnter;
                HeaderGridPanel.MouseLeave += Ctrl_MouseLeave;
            }
        }

        /// <summary>
        /// 初始化表头中所有的StackPanel.
        /// </summary>
        private void InitGridHeaderStackPanel()
        {
            // 找出所有的StackPanel
            List<StackPanel> childrens = UIExtension.FindVisualChildren<StackPanel>(this).ToList();
            foreach (StackPanel children in childrens)
            {
                if (children.Name == ContentPanelName)
                {
                    ContentPanel = children;
                }
                else if (children.Name == IconPanelName)
                {
                    IconPanel = children;
                }
                else if (children.Name == VisualPanelName)
                {
                    VisualPanel = children;
                    // The chart row is visible only while the grid manager reports the summary row
                    // visible; this is read once, when the template is applied.
                    VisualPanel.Visibility = _gridManagerFunc.SummaryRowIsVisable ? Visibility.Visible : Visibility.Collapsed;

                    // Histogram takes precedence over GraphCanvas, and nothing is added when both
                    // are null.
                    if (Histogram != null)
                    {
                        children.Children.Add(Histogram);
                    }
                    else if (GraphCanvas != null)
                    {
                        children.Children.Add(GraphCanvas);
                    }
                }
            }
        }

        /// <summary>
        /// 控件已加载事件.
        /// </summary>
        private void CustomGridHeaderLoaded(object sender, RoutedEventArgs e)
        {
            // Both steps dereference HeaderGrid, IconPanel, ContentPanel and FilterSvgButton, so
            // those parts must all exist in the template.
            SetGridHeaderLayout();
            InitFilterBtnVisible();
        }

        /// <summary>
        /// 设置表头中Icon[筛选按钮和图表按钮]的布局.
        /// </summary>
        private void SetGridHeaderLayout()
        {
            //设置表头宽度
            HeaderGrid.Width = this.Width;

            if (IconsHorizontal == HorizontalAlignment.Left)
            {
                HeaderGrid.HorizontalAlignment = HorizontalAlignment.Left;
                FilterSvgButton.HorizontalAlignment = HorizontalAlignment.Right;
                IconPanel.HorizontalAlignment = HorizontalAlignment.Right;

                // Removing the buttons first lets each be re-added at a fixed index. Indices 1 and
                // 2 place them right after the panel's first remaining child, so at least one
                // other child must be present.
                ContentPanel.Children.Remove(FilterSvgButton);
                ContentPanel.Children.Remove(SortSvgButton);
                ContentPanel.Children.Insert(1, FilterSvgButton);
                ContentPanel.Children.Insert(2, SortSvgButton);

                // The name grid goes in the left column and the icons in the right one; the else
                // branch mirrors this.
                Grid.SetColumn(HeaderGrid, 0);
                Grid.SetColumn(IconPanel, 1);
            }
            else
            {
                HeaderGrid.HorizontalAlignment = HorizontalAlignment.Right;
                IconPanel.HorizontalAlignment = HorizontalAlignment.Left;
                FilterSvgButton.HorizontalAlignment = HorizontalAlignment.Left;

                Grid.SetColumn(IconPanel, 0);
                Grid.SetColumn(HeaderGrid, 1);
            }
        }

        private void InitFilterBtnVisible()
        {
            // The full code column takes its filter state from the market filter, and every other
            // column from the stored filter conditions.
            if ((Tag as Field).Equals(QuoteFields.full_code))
            {
                var marketDic = _gridManagerFunc?.GridHeaderFilterManager?.GetMarketFilter();
                if (marketDic != null)
                {
                    // Example: with three markets all selected the button is collapsed, and with
                    // one unselected it is visible. An empty dictionary counts as all selected.
                    // IsChecked is set to true in both cases.
                    FilterSvgButton.Visibility = marketDic.All(iter => iter.Value.IsSelected) ? Visibility.Collapsed : Visibility.Visible;
                    FilterSvgButton.IsChecked = true;
                }
            }
            else
            {
                var existDic = _gridManagerFunc?.GridHeaderFilterManager?.GetFilterWndData()?.GetAllFilterCondition();
                // A column with no stored condition keeps the filter button's visibility and check
                // state from the template.
                if (existDic != null && existDic.ContainsKey(this.Tag as Field))
                {
                    FilterSvgButton.Visibility = Visibility.Visible;
                    FilterSvgButton.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// more字体图标滑动至此出现按钮.
        /// </summary>
        private void MoreSvgButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton ck = sender as ToggleButton;

            CreateMoreMenu(ck);
            // Unchecking right after opening the menu keeps the more button from staying pressed.
            ck.IsChecked = false;
            // Marking the Click handled keeps it from bubbling up to the header's Click handler,
            // which sorts.
            e.Handled = true;
        }

        private void Ctrl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The buttons are revealed on hover only offline. SortSvgButton is assumed to have
            // been found whenever MoreSvgButton was.
            if (MoreSvgButton != null && !_gridManagerFunc.IsOnline)
            {
                MoreSvgButton.Visibility = Visibility.Visible;
                SortSvgButton.Visibility = Visibility.Visible;
            }
        }

        private void Ctrl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MoreSvgButton != null && !_gridManagerFunc.IsOnline)
            {
                MoreSvgButton.Visibility = Visibility.Collapsed;
                SortSvgButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 更多菜单.
        /// </summary>
        public void CreateMoreMenu(ToggleButton btn)
        {
            // Each call builds a new ContextMenu, with the header's Field in every item's Tag.
            Field curField = this.Tag as Field;
            MenuItem editMenuItem = new MenuItem() {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = curField
            };
            MenuItem switchMenuItem = new MenuItem() {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = curField
            };

            MenuItem chartMenuItem = new MenuItem() {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = curField
            };

            // The texts do not follow the names: editMenuItem shows the create chart text,
            // switchMenuItem the edit header text and chartMenuItem the switch header text. Only
            // switchMenuItem, the edit header item, has a handler.
            editMenuItem.set_header_text("GridHeader.CreateChart");
            switchMenuItem.set_header_text("SecurityGrid.EditHeader");
            chartMenuItem.set_header_text("SecurityGrid.SwitchHeader");

            switchMenuItem.Click += EditMenuItem_Click;

            ContextMenu cm = new ContextMenu();
            // Item order: filter, the cell style submenu, create chart, then the three items above
            // in reverse order of creation.
            cm.Items.Add(CreateFilterMenu(curField));
            cm.Items.Add(CreateVisualMenu(curField));
            cm.Items.Add(CreateChartMenu(curField));

            cm.Items.Add(chartMenuItem);
            cm.Items.Add(switchMenuItem);
            cm.Items.Add(editMenuItem);
            // The menu opens below the button passed in.
            cm.Placement = PlacementMode.Bottom;
            cm.PlacementTarget = btn;
            cm.Tag = curField;
            cm.IsOpen = true;
            cm.Closed += VisualMenu_Closed;
        }

        private void EditMenuItem_Click(object sender, RoutedEventArgs e)
        {
            _securitiesGridToHeader.ClickShowSchemeWindow();
        }

        private void VisualMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (MoreSvgButton != null)
            {
                // The more button is hidden once the menu closes, even if the pointer is still
                // over the header; the next MouseEnter shows it again.
                MoreSvgButton.Visibility = Visibility.Collapsed;
            }
        }

        private void FilterMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Sends action 24950 with the page name, a category, the field's display name (or ""
            // when Tag is not a Field) and a label. The filter window is then anchored on the
            // header's filter button rather than on the menu item.
            WeldalioBratenor.Current.SendActionNew(24950, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                GetPageName(), "图表", (Tag as Field)?.DisplayName ?? "",
                "筛选");
            _gridManagerFunc.GridHeaderFilterManager.CreateFilterWindow(FilterSvgButton);
        }

        public MenuItem CreateChartMenu(Field field)
        {
            MenuItem chartMenuItem = new MenuItem() {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field
            };
            chartMenuItem.set_header_text("GridHeader.CreateChart");
            chartMenuItem.Click += ChartMenuItem_Click;
            // The item is disabled when DataToChartConfig does not support charts for this field.
            chartMenuItem.IsEnabled = DataToChartConfig.Instance.IsSupportChartByField(field);
            return chartMenuItem;
        }

        private void ChartMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var displayName = FieldEx.GetFieldDisplayName(Tag as Field);
            var name = "分析";
            // Example: "Rate%" becomes "Rate" followed by "分析", and a name without "%" simply gets
            // "分析" appended. The cut is made at the first "%".
            if (displayName.IndexOf("%") > -1)
            {
                name = displayName.Substring(0, displayName.IndexOf("%")) + name;
            }
            else
            {
                name = displayName + name;
            }
            _gridManagerFunc.CreatePopCefChart(name);

            WeldalioBratenor.Current.SendActionNew(24988, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                GetPageName(), (Tag as Field)?.DisplayName ?? "",
                "创建图表");
        }

        public MenuItem CreateFilterMenu(Field field)
        {
            MenuItem filterMenu = new MenuItem {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field

            };
            filterMenu.set_header_text("GridHeader.Filter");
            filterMenu.Click += FilterMenuItem_Click;
            // The item stays visible when disabled, because only IsEnabled follows
            // FilterBtnVisible.
            filterMenu.IsEnabled = FilterBtnVisible;
            return filterMenu;
        }

        public MenuItem CreateVisualMenu(Field field)
        {
            MenuItem visualMenu = new MenuItem {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field
            };
            visualMenu.set_header_text("GridHeader.CellStyle");

            MenuItem histogramMenu = new MenuItem {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field
            };
            MenuItem digitalHistogramMenu = new MenuItem {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field
            };
            MenuItem heatMapMenu = new MenuItem {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field
            };
            MenuItem showDefaultMenu = new MenuItem {
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = field
            };

            histogramMenu.set_header_text("GridHeader.Histogram");
            digitalHistogramMenu.set_header_text("GridHeader.DigitalHistogram");
            heatMapMenu.set_header_text("GridHeader.HeatMap");
            showDefaultMenu.set_header_text("GridHeader.ShowDigit");

            visualMenu.Items.Add(histogramMenu);
            visualMenu.Items.Add(digitalHistogramMenu);
            visualMenu.Items.Add(heatMapMenu);
            visualMenu.Items.Add(showDefaultMenu);

            // Only the item that matches the stored type is checked; a type outside these four
            // leaves none of them checked.
            VisualMenuType curType = _gridManagerFunc.GridHeaderVisualManager.GetHeaderConfigByField(field);
            histogramMenu.IsChecked = curType == VisualMenuType.BarChart;
            digitalHistogramMenu.IsChecked = curType == VisualMenuType.GraphChart;
            heatMapMenu.IsChecked = curType == VisualMenuType.HeatMap;
            showDefaultMenu.IsChecked = curType == VisualMenuType.Default;

            histogramMenu.Click += HistogramMenuItem_ClickAsync;
            digitalHistogramMenu.Click += DigitalHistogramMenuItem_Click;
            heatMapMenu.Click += HeatMapMenuItem_Click;
            showDefaultMenu.Click += DefaultMapMenuItem_Click;
            visualMenu.IsEnabled = VisualBtnVisible;
            return visualMenu;
        }

        private async void HistogramMenuItem_ClickAsync(object sender, RoutedEventArgs e)
        {
            // The check mark moves first. The peak value request is awaited before the type is
            // stored and the grid is refreshed, so the refresh runs after the request completes.
            ClickMenuItem(sender as MenuItem);
            List<uint> curPeakFields = new List<uint> {
                  (Tag as Field).FieldID
            };

            await _gridManagerFunc.RequestSummaryInstance.RequestColumnPeakValueAsync(curPeakFields);
            _gridManagerFunc.GridHeaderVisualManager.SetHeaderConfigByField(Tag as Field, VisualMenuType.BarChart);

            // 刷新表格
            _gridManagerFunc.UpdateSercurityGrid();
            WeldalioBratenor.Current.SendActionNew(24968, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                GetPageName(), "图表", (Tag as Field)?.DisplayName ?? "",
                "条形图");
        }

        private async void HeatMapMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClickMenuItem(sender as MenuItem);
            List<uint> curPeakFields = new List<uint> {
                  (Tag as Field).FieldID
            };

            // Same sequence as the bar chart handler, storing HeatMap instead.
            await _gridManagerFunc.RequestSummaryInstance.RequestColumnPeakValueAsync(curPeakFields);
            _gridManagerFunc.GridHeaderVisualManager.SetHeaderConfigByField(Tag as Field, VisualMenuType.HeatMap);

            // 刷新表格
            _gridManagerFunc.UpdateSercurityGrid();
            WeldalioBratenor.Current.SendActionNew(24954, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                GetPageName(), "图表", (Tag as Field)?.DisplayName ?? "",
                "色块图");
        }

        private void DefaultMapMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClickMenuItem(sender as MenuItem);
            // Unlike the chart types, Default requests nothing; it drops this field's peak value
            // field and then stores Default.
            _gridManagerFunc.RequestSummaryInstance.RemovePeakValueField((Tag as Field).FieldID);
            _gridManagerFunc.GridHeaderVisualManager.SetHeaderConfigByField(Tag as Field, VisualMenuType.Default);
            // 刷新表格
            _gridManagerFunc.UpdateSercurityGrid();
            WeldalioBratenor.Current.SendActionNew(24983, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                GetPageName(), "图表", (Tag as Field)?.DisplayName ?? "",
                "数值");
        }

        private async void DigitalHistogramMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClickMenuItem(sender as MenuItem);
            List<uint> curPeakFields = new List<uint> {
                  (Tag as Field).FieldID
            };

            // Same sequence as the bar chart handler, storing GraphChart.
            await _gridManagerFunc.RequestSummaryInstance.RequestColumnPeakValueAsync(curPeakFields);
            _gridManagerFunc.GridHeaderVisualManager.SetHeaderConfigByField(Tag as Field, VisualMenuType.GraphChart);

            // 刷新表格
            _gridManagerFunc.UpdateSercurityGrid();
            WeldalioBratenor.Current.SendActionNew(24987, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                GetPageName(), "图表", (Tag as Field)?.DisplayName ?? "",
                "数字条形图");
        }

        private static void ClickMenuItem(MenuItem clickMenuItem)
        {
            // Clicking an item that is already checked leaves every check mark unchanged.
            if (clickMenuItem.IsChecked) return;
            clickMenuItem.IsChecked = true;

            // The parent must be a MenuItem, the cell style submenu here. Siblings that are not
            // MenuItems are skipped, so the clicked item ends up as the only one checked.
            var parentMenu = clickMenuItem.Parent as MenuItem;
            foreach (var item in parentMenu.Items)
            {
                var iterMenuItem = item as MenuItem;
                if (iterMenuItem != null && iterMenuItem.IsChecked && iterMenuItem != clickMenuItem)
                {
                    iterMenuItem.IsChecked = false;
                }
            }
        }

        private void SortSvgButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleButton ck = sender as ToggleButton;

            // Handling the preview press stops it from reaching the toggle and the header, so the
            // sort manager alone sets the sort state.
            _gridManagerFunc.GridHeaderSortManager.SecurityGridSorting(ck);
            e.Handled = true;
        }

        private void FilteringBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton ck = sender as ToggleButton;
            // Handled keeps the filter button's Click from reaching the header's sorting Click
            // handler.
            _gridManagerFunc.GridHeaderFilterManager.CreateFilterWindow(ck);
            e.Handled = true;
        }

        private string GetPageName()
        {
            // The page name comes from the grid manager's page block, and every action record sent
            // by this class includes it.
            return SecurityGridWidget.GetPageName(_gridManagerFunc.PageBlock);
        }
    }
}
