/*
 * Builds and drives a tabbed page of US market views, creating each tab's content only when that
 * tab is first selected. CreateTabItemContent picks a builder from the tab's QuoteName: a home
 * grid, a stock view or an ETF view, with names starting with ClawEntryPrefix served by a
 * container manager. Built content is cached in _moduleGroupsManager and found again through its
 * Tag. The stock and ETF views share one layout from make_layouter, and a BlockThirdBar above the
 * main table re-points every QuotationTableControl in its tab to the chosen block. MainTab must be
 * assigned before InitLayout, and etfBar always refers to whichever of the stock or ETF bars was
 * built last.
 */
#pragma warning disable CS0618

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Operations;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Widgets;
using Weldalio.Sdk.Util;
using Weldalio.Context;
using Weldalio.Sdk.Operations.Defines;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Context.Interface.MCP;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Table;
using Weldalio.Util;
using Weldalio.CompositeControl;
using Split_Button = Weldalio.Sdk.Split_Button;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class UsaPage : System.Windows.Controls.UserControl, ITimerCallBackSettable, IMcpCapabilityProvider, IClawBasePage
    {
        /// <summary>
        /// Read only by HandleUsaHomeVisibleChanged and TimerElapedCallBack, and both of them skip
        /// their work while it is null.
        /// </summary>
        private Weldalio.Sdk.WebIntegration.CefWinformBrowser OperationCefWinform = null;
        /// <summary>
        /// Overwritten by both CreateUsaContent and CreateUsaEtfContent, so ChangToBlock updates
        /// the tables of whichever of those two tabs was built most recently.
        /// </summary>
        private BlockThirdBar etfBar;
        /// <summary>
        /// Filled on the first drop menu build and then shared by every expand tag; each key maps
        /// to the block list shown in that tag's menu.
        /// </summary>
        private Dictionary<string, List<Weldalio.Core.Block>> PageNameAndBlocks = null;

        /// <summary>
        /// The one expand tag shown as checked. SecurityGridBlockChangedClick unchecks it and
        /// replaces it with the tag whose menu item was clicked.
        /// </summary>
        WeldalioTag CurrentEtfTag = null;

        /// <summary>
        /// Last tab reported as a user action. It is null until the first visible switch, so that
        /// first report carries an empty string.
        /// </summary>
        private DragTabItem _selectedDragTab;
        /// <summary>
        /// Width of the right column for layouts built later. It starts as one star and becomes a
        /// pixel width once the user releases the splitter in make_layouter.
        /// </summary>
        private GridLength right_column_length = new GridLength(1, GridUnitType.Star);
        /// <summary>
        /// Cache of built tab content, matched by Tag in CreateTabItemContent. The Tag is set at
        /// the end of that method, so an entry is found only after that method has returned it
        /// once.
        /// </summary>
        private readonly List<ModuleGroupContentControl> _moduleGroupsManager = new List<ModuleGroupContentControl>();
        
        public string ClawPageName { get; set; }
        public SetableDragControl MainTab { get; set; }
        /// <summary>
        /// A tab whose name starts with this prefix gets its content from
        /// LumiWidgetContainerManager, keyed by the rest of the name.
        /// </summary>
        public string ClawEntryPrefix { get; set; }
        
        private void UsaPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page becomes visible, so hiding the page sends no navigation.
            if ((bool)e.NewValue == true)
            {
                this.IniBratenorInfo();
                WeldalioBratenor.Current.BRATENORSendNavigation(this.MainTab.SelectedItem, true);
            }
        }

        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles up from nested selectors such
            // as lists or combo boxes; only a change raised by a TabControl is handled.
            if (!(e.Source is System.Windows.Controls.TabControl))
            {
                return;
            }
            if (this.IsVisible)
            {
                this.IniBratenorInfo();
                WeldalioBratenor.Current.BRATENORSendNavigation(this.MainTab.SelectedItem, true);
            }

            // A saved tab can exist without content. Content is built here the first time the tab
            // is selected.
            if (this.MainTab.SelectedItem is SaveableDragTabItem dragItem && dragItem.Content == null)
            {
                // ÂÜÖÂÆπ‰∏∫Á©∫ÔºåÂº∫Âà∂Ê∏≤Êüì
                this.CreateTabItemContentByKey(dragItem);
            }


            if (this.IsVisible)
            {
                // Reports only a real change. For example, moving from tab A to tab B pushes the
                // text "A -> B", while selecting the same tab again pushes nothing.
                if (MainTab.SelectedItem is SaveableDragTabItem t && t != _selectedDragTab)
                {
                    string change = _selectedDragTab?.Header is null ? "" :
                        $"美股 Tab 切换：{_selectedDragTab?.Header} -> {t.Header}";
                    _selectedDragTab = t;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(change, null);
                }
            }

        }

        /// <summary>
        /// Uses the ETF board type only for Blocks.UsaETF and the stock board type for every other
        /// block. In both cases the table is sorted by rise_percentage in descending order, shows
        /// the given block, and freezes its first three columns when the style interface exists.
        /// </summary>
        private Widget create_golobal_by_block_id(Block id)
        {
            var instance = WeldalioTableHelper.CreateTableWidget(id == Blocks.UsaETF ? GridBoardTypes.UsaETF : GridBoardTypes.UsaStocks, QuoteFields.rise_percentage, SortOrder.kDescending, false, false, true, true);

            ITableWidgetInterface x = instance as ITableWidgetInterface;
            x.GetInterface<Weldalio.Table.IQuotationTableConfiguration>().QuoteService.Block = id;
            var style = x.GetInterface<IQuotationTableStyle>();
            if (style is not null)
            {
                style.FrozenColumnCount = 3;
            }

            return instance;
        }

        /// <summary>
        /// Both children dock to the top. Because a DockPanel fills with its last child by default,
        /// the widget takes all the space below the title.
        /// </summary>
        private DockPanel add_title(FrameworkElement title, Widget navi)
        {
            DockPanel panel = new DockPanel();
            panel.Children.Add(title);
            panel.Children.Add(navi);
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            return panel;
        }

        /// <summary>
        /// Runs for the home grid. The awaited switch check lets the grid be hidden again before
        /// the result arrives, so visibility is checked once more afterwards.
        /// </summary>
        private async void HandleUsaHomeVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                bool is_subid_open = await OperationSwitches.Instance.IsOpen(OperationSwitches.USAOperationString, OperationDefines.UsaStockSubID, false);
                // The home grid may have been hidden again while the check was awaited.
                if (!((UIElement)obj).IsVisible) return;

                if (is_subid_open)
                {
                    OperationSwitches.Instance.OpenOperationWeb(OperationSwitches.USAOperationString);
                }

                if (this.OperationCefWinform == null) return;
                // The browser is shown only when the sub-id switch is open and the user is not a
                // US realtime VIP. Any other case collapses it.
                this.OperationCefWinform.Visibility = is_subid_open && !NewProtocol.CurrentToken.AuthPassport.IsUSARealtimeVip() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        protected virtual Security LeftIndex => new Security(Markets.UsaIndex, "DJI"); //ÈÅìÁìØÊåáÊï∞
        /// <summary>
        /// The middle chart takes this value, so a subclass can change the middle security by
        /// overriding it.
        /// </summary>
        protected virtual Security MidIndex => releated_securites.UsaIndexIXIC; //Á∫≥ÊñØËææÂÖãÊåáÊï∞
        protected virtual Security RightIndex => releated_securites.UsaIndexSpx; //Ê†áÊôÆ500

        /// <summary>
        /// Lays out a 5 by 3 grid. Star columns 0, 2 and 4 are divided by 1 px columns 1 and 3, and
        /// star rows 0 and 2 are divided by 1 px row 1. The top row holds three mini charts and the
        /// bottom row holds three block tables.
        /// </summary>
        protected Grid CreateUsaHomePage()
        {
            Grid back = new Grid();
            back.IsVisibleChanged += HandleUsaHomeVisibleChanged;
            back.SetBackgroundKey(BrushKeys.F1);
            back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Pixel) });
            back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Pixel) });
            back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            back.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            back.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Pixel) });
            back.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // Each splitter is disabled, so it works only as a 1 px dividing line and cannot
            // resize anything.
            GridSplitter splitter1 = new GridSplitter() { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            GridSplitter splitter2 = new GridSplitter() { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            GridSplitter splitter3 = new GridSplitter() { IsEnabled = false, FocusVisualStyle = null, Height = 1, HorizontalAlignment = HorizontalAlignment.Stretch };
            back.Children.Add(splitter1);
            back.Children.Add(splitter2);
            back.Children.Add(splitter3);
            Grid.SetColumn(splitter1, 1);
            Grid.SetColumn(splitter2, 3);
            Grid.SetRowSpan(splitter1, 3);
            Grid.SetRowSpan(splitter2, 3);
            Grid.SetRow(splitter3, 1);
            Grid.SetColumnSpan(splitter3, 5);

            DockPanel stockMarket = new DockPanel();
            // Each chart is kept out of widget grouping, shares OnContextOpening for picking a
            // security, and opens the quotation page when double-clicked.
            var navi1 = Helpers.MakeChartNumber01(ChartGroupBarTypes.Usa);
            navi1.CastGroup = WidgetGroups.NoGroup;
            ((navi1 as Decorator).Child as IMiniBarSettable).ContextMenuEventHandler = OnContextOpening;
            

            Grid.SetRow(navi1, 0);
            Grid.SetColumn(navi1, 0);
            navi1.MouseDown += OnHandleMouseDoubleClick;

            var navi2 = Helpers.MakeChartNumber01(ChartGroupBarTypes.Usa);
            navi2.CastGroup = WidgetGroups.NoGroup;
            ((navi2 as Decorator).Child as IMiniBarSettable).ContextMenuEventHandler = OnContextOpening;
            
            (navi2 as ISecuritySettable).Security = MidIndex;
            Grid.SetRow(navi2, 0);
            Grid.SetColumn(navi2, 2);
            navi2.MouseDown += OnHandleMouseDoubleClick;

            var navi3 = Helpers.MakeChartNumber01(ChartGroupBarTypes.Usa);
            navi3.CastGroup = WidgetGroups.NoGroup;
            ((navi3 as Decorator).Child as IMiniBarSettable).ContextMenuEventHandler = OnContextOpening;
           
            Grid.SetRow(navi3, 0);
            Grid.SetColumn(navi3, 4);
            navi3.MouseDown += OnHandleMouseDoubleClick;

            // The same switch decides the list in OnContextOpening, so the menu offers the same
            // securities the charts start with.
            if (OperationSwitches.Instance.IsOpen(OperationDefines.UsaPageID, true))
            {
                (navi3 as ISecuritySettable).Security = new Security(Markets.UsaNyse, "SPY");
                (navi1 as ISecuritySettable).Security = new Security(Markets.UsaNyse, "DIA");
            }
            else
            {
                (navi1 as ISecuritySettable).Security = new Security(Markets.UsaIndex, "DJI");
                (navi3 as ISecuritySettable).Security = releated_securites.UsaIndexSpx;
            }
            
            back.Children.Add(navi1);
            back.Children.Add(navi2);
            back.Children.Add(navi3);

            
            // Fills bottom row 2 with three block tables, in columns 0, 2 and 4.
            AddSecurityNavitoGrid(Blocks.UsaZGG, back, 2, 0);
            AddSecurityNavitoGrid(Blocks.famous_usa_stock, back, 2, 2);
            AddSecurityNavitoGrid(Blocks.UsaETF, back, 2, 4);

            // Takes the same cell as the ETF table, row 2 column 4.
            AddOperationToGrid(back, 2, 4);


            return back;

        }
        
        /// <summary>
        /// Makes one realtime request for the security_name field of five securities. It stores a
        /// name only for the securities in the reply that have that field, so names that are
        /// missing are left out of TempNameMap.
        /// </summary>
        public async Task RequestSecurityName()
        {
            List<Security> securities = new List<Security> { new Security("UNYN", "DIA"), new Security("UNYN", "SPY"), new Security("UFII", "DJI"), new Security("UFII", "SPX"), new Security("UFII", "IXIC") };
            List<QuoteField> fields = new List<QuoteField> { QuoteFields.security_name };
            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, fields), fields);
            if (reply.Data != null)
            {
                foreach (Security sec in reply.Data.Keys)
                {
                    if (reply.Data[sec].ContainsKey(QuoteFields.security_name))
                    {
                        TempNameMap[sec] = reply.Data[sec][QuoteFields.security_name].ToString();
                    }
                }
            }
        }

        
        /// <summary>
        /// Filled by RequestSecurityName. While it stays empty, for example after a reply without
        /// data, each menu opening requests the names again.
        /// </summary>
        private Dictionary<Security, string> TempNameMap { get; } = new Dictionary<Security, string>();

        /// <summary>
        /// Rebuilds the menu each time it opens. It finds the chart that owns the menu, lists the
        /// three securities chosen by the page switch, checks the one the chart shows now, and
        /// makes each item switch the chart to its security.
        /// </summary>
        public async void OnContextOpening(object sender, RoutedEventArgs e)
        {
            if (TempNameMap.Count() == 0)
            {
                await RequestSecurityName();
            }

            var item = sender as ContextMenu;

            // Starts from the placement target and walks up, so the chart that opened the menu is
            // found even when a nested child was clicked.
            var widget = FindVisualParent<ISecuritySettable>(item.PlacementTarget);
            if (widget == null)
            {
                return;
            }

            item.Items.Clear();
            List<Security> list;
            if(OperationSwitches.Instance.IsOpen(OperationDefines.UsaPageID, true))
            {
                list = new List<Security>
                {
                    new Security(Markets.UsaNyse, "DIA"),
                    releated_securites.UsaIndexIXIC,
                    new Security(Markets.UsaNyse, "SPY")
            };
            }
            else
            {
                list = new List<Security>
                {
                    new Security(Markets.UsaIndex, "DJI"),
                    releated_securites.UsaIndexIXIC,
                    releated_securites.UsaIndexSpx
            };
            }
            
            foreach (var si in list)
            {
                var menuitem = new MenuItem();

                // A missing or empty name is shown as "--".
                menuitem.Header = TempNameMap.ContainsKey(si) && TempNameMap[si] != string.Empty ? TempNameMap[si] : "--";
                item.Items.Add(menuitem);
                menuitem.IsChecked = widget.Security == si;
                // The foreach variable is a fresh variable on each pass, so each item's handler
                // sets its own security.
                menuitem.Click += (s, args) =>
                {
                    widget.Security = si;
                };
            }

        }

        /// <summary>
        /// ÂØªÊâæÁ±ªÂûãÊòØ T ÁöÑÁà∂Á∫ßËßÜËßâÊéß‰ª∂„ÄÇ
        /// </summary>
        /// <typeparam name="T">Ë¶ÅÂØªÊâæÁöÑÁà∂Á∫ßÁ±ªÂûãÔºå‰ªÖÊîØÊåÅÂºïÁî®Á±ªÂûã„ÄÇ</typeparam>
        /// <param name="obj">ÂºÄÂßãÂØªÊâæÁöÑËµ∑ÁÇπ„ÄÇÈÄöÂ∏∏ÊòØ‰∏Ä‰∏™ÂµåÂ•óÂú®ÊúÄÈáåÈù¢ÁöÑÊéß‰ª∂ÔºåÊØîÂ¶Ç TextBoxÁ≠â„ÄÇÂ¶ÇÊûúÊàëÂ∏åÊúõ‰ªé‰∏Ä‰∏™ÊåâÈíÆÂºÄÂßãÔºåÈÇ£‰πàÂ∞±ÊääÊåâÈíÆÊéß‰ª∂‰º†ÈÄíËøõÂéª</param>
        /// <returns></returns>
        public T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            // The walk includes obj itself and returns null past the root. Each element on the way
            // must be a Visual or Visual3D, because VisualTreeHelper.GetParent throws otherwise.
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        private void OnHandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A MouseDown with ClickCount below 2 is a single click and is ignored.
            if (e.ClickCount < 2)
            {
                return;
            }

            // This cast uses the Context interface, not the ModuleModel alias used elsewhere.
            // Senders that do not implement it do nothing.
            Weldalio.Context.ISecuritySettable icp = sender as Weldalio.Context.ISecuritySettable;

            if (icp != null)
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.new_security = icp.Security;
                // Navigates first and then runs the keyboard elf command with the same args, so
                // the new page receives the chosen security.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }


        }

        /// <summary>
        /// Puts a centred block name above that block's table in the given grid cell.
        /// </summary>
        void AddSecurityNavitoGrid(Block id, Grid grid, int row, int col)
        {
            DockPanel name_panel = new DockPanel();
            Label name = new Label
            {
                Padding = new Thickness(0, 1, 0, 1),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            name.set_ui_text(id.ShowKey);
            name_panel.Children.Add(name);

            var table_instance = create_golobal_by_block_id(id);
            table_instance.BorderThickness = new Thickness(0, 1, 0, 0);
            table_instance.SetBorderBrushKey(BrushKeys.L1);
            name_panel.SetBackgroundKey(BrushKeys.F3);
            var panel = add_title(name_panel, table_instance);

            grid.Children.Add(panel);
            Grid.SetColumn(panel, col);
            Grid.SetRow(panel, row);
        }

        /// <summary>
        /// Builds a two-column layout. The left part holds the bar above the given main table, and
        /// the right part is split evenly into two industry charts.
        /// </summary>
        protected Weldalio.Sdk.RecursiveLayouter make_layouter(Widget wid, BlockThirdBar bar)
        {
            var wid1 = Helpers.MakeChartNumber01(ChartGroupBarTypes.UsaIndustry);
            wid1.CastGroup = WidgetGroups.InLayout;
            var container1 = new WidgetContainer();
            container1.HideHeader(false);
            container1.SetSingleWidget(wid1);

            var wid2 = Helpers.MakeChartNumber02(ChartGroupBarTypes.UsaIndustry);
            wid2.CastGroup = WidgetGroups.InLayout;
            var container2 = new WidgetContainer();
            container2.HideHeader(false);
            container2.SetSingleWidget(wid2);

            var layout = new Weldalio.Sdk.RecursiveLayouter();
            var rl0 = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
            var rleft = rl0[0];
            var rm = rl0[1].DivideToChildsAverage(Dock.Top);
            var ra = rm[0];
            var rb = rm[1];

            // Column 2 is treated as the right part, since its width is what right_column_length
            // records. It keeps at least 500 px.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;
            layout.Splitter.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                // A zero width is skipped so that a collapsed column does not overwrite the saved
                // width. A width of 612.4 is stored as the pixel length and saved as "612" through
                // the F0 format.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    right_column_length = new GridLength(layout.ActualGrid.ColumnDefinitions[2].ActualWidth, GridUnitType.Pixel);
                    WeldalioFunctionManager.instance.SetValue("UsaMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };

            // LastChildFill makes the main table fill the space below the bar.
            DockPanel rleftcontainer = new DockPanel() { LastChildFill = true };
            rleftcontainer.AddChild(bar, Dock.Top);
            rleftcontainer.AddChild(wid, Dock.Top);
            rleft.SetContent(rleftcontainer);

            ra.SetContent(container1);
            rb.SetContent(container2);

            return layout;
        }

        /// <summary>
        /// Runs Init first and then MainTab.Init, so MainTab must already be set. Afterwards reset
        /// is disabled on every saved tab.
        /// </summary>
        protected virtual void InitLayout()
        {
            this.Init();
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
            this.MainTab.Init();
            foreach (SaveableDragTabItem dragTab in this.MainTab.SaveableDragTabItems)
                dragTab.ResetEnable = false;
        }

        /// <summary>
        /// One-shot flag. While it is true, the next visibility change of the ETF content applies
        /// _dafaultEtfBlock, which must then be set, and clears the flag.
        /// </summary>
        private bool isFirstShowSetDefault = false;
        private Block _dafaultEtfBlock;

        /// <summary>
        /// Fires when the content is hidden as well as when it is shown, so the default is applied
        /// on whichever change comes first while the flag is set.
        /// </summary>
        private void EtfLaouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //ÈªòËÆ§Á¨¨‰∏Ä‰∏™
            if (this.isFirstShowSetDefault == true)
            {
                CurrentEtfTag.IsChecked = true;
                (CurrentEtfTag.Content as Split_Button).UpdateUiText(_dafaultEtfBlock.name);
                ChangToBlock(_dafaultEtfBlock);
                this.isFirstShowSetDefault = false;
            }
        }

        /// <summary>
        /// Wraps a split button in a tag whose menu is built on first use. The arrow always opens
        /// the menu. A click on the title reapplies the checked item if there is one and opens the
        /// menu only when no item is checked.
        /// </summary>
        private WeldalioTag AddExpandPageTag(string blockTypeKey)
        {
            Split_Button ExpandBtn = new Split_Button("", blockTypeKey);
            WeldalioTag weldalioTagControl = new WeldalioTag() { Margin = new Thickness(2, 2, 2, 2), Padding = new Thickness(7, 0, 2, 0), Content = ExpandBtn };
            ContextMenu ExpandMenu = new ContextMenu();

            ExpandBtn.DropDownButton.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (ExpandMenu.Items.IsEmpty == true)
                {
                    InitDropMenu(blockTypeKey, ExpandBtn, ExpandMenu);
                }
                OpenPlaceMenu(ExpandBtn, ExpandMenu);
                e.Handled = true;
            };
            ExpandBtn.title.MouseLeftButtonDown += (sender, e) =>
            {
                if (ExpandMenu.Items.IsEmpty == true)
                {
                    InitDropMenu(blockTypeKey, ExpandBtn, ExpandMenu);
                    OpenPlaceMenu(ExpandBtn, ExpandMenu);
                }
                // Every item is a MenuItem added by InitDropMenu, so the cast holds.
                MenuItem item = ExpandMenu.Items.Cast<MenuItem>().FirstOrDefault(t => t.IsChecked);
                if (item != null)
                {
                    SecurityGridBlockChangedClick(item, null);
                }
                else
                {
                    OpenPlaceMenu(ExpandBtn, ExpandMenu);
                }

                e.Handled = true;
            };
            return weldalioTagControl;
        }

        /// <summary>
        /// Fills the menu once. A key without a block list returns without opening the menu. Each
        /// item's Tag holds its Block, and the item for Blocks.NSDK starts checked.
        /// </summary>
        private void InitDropMenu(string blockTypeKey, Split_Button ExpandBtn, ContextMenu ExpandMenu)
        {

            if (ExpandMenu.Items.IsEmpty)
            {
                if (PageNameAndBlocks == null)
                {
                    // Each key maps to the blocks InitTransXml returns for a fixed block id, one
                    // entry for each of the nine expand tags.
                    PageNameAndBlocks = new Dictionary<string, List<Core.Block>>()
                    {
                        {UsaSecondAndThirdPageKeys.DPZS,InitTransXml.GetBlockAreaByBlockId(54006) },
                        {UsaSecondAndThirdPageKeys.HY,InitTransXml.GetBlockAreaByBlockId(54041) },
                        {UsaSecondAndThirdPageKeys.KQY,InitTransXml.GetBlockAreaByBlockId(54027) },
                        {UsaSecondAndThirdPageKeys.DZ,InitTransXml.GetBlockAreaByBlockId(54023) },
                        {UsaSecondAndThirdPageKeys.GJ,InitTransXml.GetBlockAreaByBlockId(54017) },
                        {UsaSecondAndThirdPageKeys.SZ,InitTransXml.GetBlockAreaByBlockId(54011) },
                        {UsaSecondAndThirdPageKeys.WH,InitTransXml.GetBlockAreaByBlockId(54000) },
                        {UsaSecondAndThirdPageKeys.DZSP,InitTransXml.GetBlockAreaByBlockId(53994) },
                        {UsaSecondAndThirdPageKeys.ZQ,InitTransXml.GetBlockAreaByBlockId(53988) }
                    };
                }
                if (!PageNameAndBlocks.TryGetValue(blockTypeKey, out List<Core.Block> blocks))
                {
                    return;
                }
                foreach (var tem in blocks)
                {

                    MenuItem item = new MenuItem() { Header = tem.name, Tag = tem };
                    item.Click += SecurityGridBlockChangedClick;
                    ExpandMenu.Items.Add(item);
                    if (tem == Blocks.NSDK)
                    {
                        item.IsChecked = true;
                    }
                }
            }
            OpenPlaceMenu(ExpandBtn, ExpandMenu);
        }

        /// <summary>
        /// Anchors the menu below its split button. SecurityGridBlockChangedClick later reads
        /// PlacementTarget to find that button.
        /// </summary>
        private static void OpenPlaceMenu(Split_Button ExpandBtn, ContextMenu ExpandMenu)
        {
            ExpandMenu.PlacementTarget = ExpandBtn;
            ExpandMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            ExpandMenu.IsOpen = true;
        }

        /// <summary>
        /// Makes the expand tags behave like radio buttons: only the clicked item is checked in its
        /// menu, and only its tag is checked in the bar. Checks in other tags' menus are left as
        /// they are.
        /// </summary>
        private void SecurityGridBlockChangedClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (CurrentEtfTag != null)
            {
                CurrentEtfTag.IsChecked = false;
            }
            // This relies on the items sitting directly in the menu, and on OpenPlaceMenu having
            // set the Split_Button as placement target. Its parent is the WeldalioTag made in
            // AddExpandPageTag.
            ContextMenu ExpandMenu = item.Parent as ContextMenu;
            (ExpandMenu.Items.Cast<MenuItem>().ToList()).ForEach(i => i.IsChecked = false);
            item.IsChecked = true;
            Split_Button btn = ExpandMenu.PlacementTarget as Split_Button;
            Block block = item.Tag as Block;
            // An item without a Block leaves the check changes above in place, with no tag checked
            // and the tables unchanged.
            if (block == null)
            {
                return;
            }
            btn.UpdateUiText(block.name);

            CurrentEtfTag = btn.Parent as WeldalioTag;
            CurrentEtfTag.IsChecked = true;

            ChangToBlock(block);
        }

        /// <summary>
        /// Âà∑Êñ∞ËÇ°Á•®ÂàóË°®Âå∫ÂüüÊï∞ÊçÆ
        /// </summary>
        /// <param name="block"></param>
        private void ChangToBlock(Block block)
        {
            // Records the block name at path level 2, then points every quotation table under
            // etfBar's tab to the block.
            Weldalio.Sdk.BratenorData.SetCurPath(2, block.name, true);
            foreach (var ta in etfBar.TargetTabItem.FindLogicChildren<QuotationTableControl>())
            {
                ta.QuoteService.Block = block;
            }
        }

        /// <summary>
        /// Only a BlockChanged command carries a block. Any other command leaves the value at
        /// Blocks.bad, whose IsBad makes the loop leave every table unchanged.
        /// </summary>
        protected void ThirdBarBarRadioChanged(Object sender, BarEventArgs e)
        {
            var type = e.type;
            var businessTabItem = (sender as BlockThirdBar).TargetTabItem;
            if (businessTabItem == null)
            {
                return;
            }

            // ÊâæÂà∞ÊâÄÊúâÊóè‰∏ãnumbertable
            var tables = businessTabItem.FindLogicChildren<QuotationTableControl>();

            var block = Blocks.bad;
            if (type == BlockBarCommand.BlockChanged)
            {
                block = e.block;
            }

            foreach (var ta in tables)
            {
                if (!block.IsBad)
                {
                    ta.QuoteService.Block = block;
                }
            }
        }

        public string[] GetMcpTools()
        {
            // Offers one MCP tool, named "tableAction".
            return new[] { "tableAction" };
        }
        public void TimerElapedCallBack()
        {
            // Treats a visible browser no wider than 5 px as leftover. The browser is collapsed,
            // and the NoFrameWebWindow is closed when it is also visible and that narrow.
            // MainWindow must be an InstanceWindow for this lookup.
            if (this.OperationCefWinform != null && this.OperationCefWinform.IsVisible && this.OperationCefWinform.ActualWidth <=5)
            {
                this.OperationCefWinform.Visibility = System.Windows.Visibility.Collapsed;
                var window = (Application.Current.MainWindow as InstanceWindow).FindWindow("NoFrameWebWindow") as WeldalioWindow;
                if(window != null && window.IsVisible && window.ActualWidth <=5)
                {
                    window.Close();
                }
            }
        }

        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            // Content that already exists is kept, so repeated selections never rebuild a tab.
            if (dragTabItem.Content != null) return;
            var quoteName = dragTabItem.QuoteName;
            var content = this.CreateTabItemContent(quoteName, dragTabItem);
            dragTabItem.Content = content;
        }

        /// <summary>
        /// The bar's six buttons each map to one block. The main table starts on the UsaStocks
        /// board sorted by rise_percentage in descending order. The tab's content and the bar's
        /// target are set before the control is cached.
        /// </summary>
        private ModuleGroupContentControl CreateUsaContent(SaveableDragTabItem dragTabItem)
        {
            this.etfBar = new BlockThirdBar { Visibility = Visibility.Visible };
            this.etfBar.RadioChanged += ThirdBarBarRadioChanged;
            this.etfBar.AddButtonMapping("Product.AllUsa", BlockBarCommand.BlockChanged, Blocks.all_usa);
            this.etfBar.AddButtonMapping("Common.UsaBPCFG", BlockBarCommand.BlockChanged, Blocks.UsaBPCFG);
            this.etfBar.AddButtonMapping("Common.UsaDZCFG", BlockBarCommand.BlockChanged, Blocks.UsaDZCFG);
            this.etfBar.AddButtonMapping("Common.UsaNZCFG", BlockBarCommand.BlockChanged, Blocks.UsaNZCFG);
            this.etfBar.AddButtonMapping("Product.WellKnownUsa", BlockBarCommand.BlockChanged, Blocks.famous_usa_stock);
            this.etfBar.AddButtonMapping("Common.UsaZGG", BlockBarCommand.BlockChanged, Blocks.UsaZGG);
            var table_instance = ModuleHost.CreateWidget(WidgetKeys.WeldalioTableWidget);
            var numberTable = (table_instance as Weldalio.Table.ITableWidgetInterface)?.GetInterface<Weldalio.Table.IQuotationTableConfiguration>();
            numberTable?.ConfigureQuoteService(new Weldalio.Table.StocksQuoteService(new Weldalio.Table.TableGridIdentity
                { BoardTypeName = GridBoardTypes.UsaStocks.ToString(), BoardType = (int)GridBoardTypes.UsaStocks }, QuoteFields.rise_percentage, SortOrder.kDescending));

            table_instance.CastGroup = WidgetGroups.InLayout;
           
            var contentControl = new ModuleGroupContentControl(this.make_layouter(table_instance, this.etfBar));
            dragTabItem.Content= contentControl;
            this.etfBar.TargetTabItem = dragTabItem;
            _moduleGroupsManager.Add(contentControl);
            return contentControl;
        }

        /// <summary>
        /// Builds nine expand tags. The first one, DPZS, becomes CurrentEtfTag and starts checked.
        /// The main table uses the USStockETF board.
        /// </summary>
        private ModuleGroupContentControl CreateUsaEtfContent(SaveableDragTabItem dragTabItem)
        {
            ModuleGroupContentControl nn = null;
            this.etfBar = new BlockThirdBar { Visibility = Visibility.Visible };
            this.etfBar.RadioChanged += ThirdBarBarRadioChanged;
            CurrentEtfTag = this.AddExpandPageTag(UsaSecondAndThirdPageKeys.DPZS);
            this.etfBar.AddUIElement(CurrentEtfTag);
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.HY));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.KQY));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.DZ));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.GJ));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.SZ));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.WH));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.DZSP));
            this.etfBar.AddUIElement(this.AddExpandPageTag(UsaSecondAndThirdPageKeys.ZQ));
            this.etfBar.SetLastChildFill(false);


            CurrentEtfTag.IsChecked = true;
            var table_instance = ModuleHost.CreateWidget(WidgetKeys.WeldalioTableWidget);
            var numberTable = (table_instance as Weldalio.Table.ITableWidgetInterface)?.GetInterface<Weldalio.Table.IQuotationTableConfiguration>();
            numberTable?.ConfigureQuoteService(new Weldalio.Table.StocksQuoteService(new Weldalio.Table.TableGridIdentity
                { BoardTypeName = GridBoardTypes.USStockETF.ToString(), BoardType = (int)GridBoardTypes.USStockETF }, QuoteFields.rise_percentage, SortOrder.kDescending));
            table_instance.CastGroup = WidgetGroups.InLayout;
           
            nn = new ModuleGroupContentControl(this.make_layouter(table_instance, this.etfBar));
            // Lets EtfLaouter_IsVisibleChanged apply the default block when the content's
            // visibility changes.
            nn.IsVisibleChanged += EtfLaouter_IsVisibleChanged;

            dragTabItem.Content= nn;
            this.etfBar.TargetTabItem = dragTabItem;
            _moduleGroupsManager.Add(nn);
            return nn;
        }

        private ModuleGroupContentControl CreateUsaHomeContent(SaveableDragTabItem dragTabItem)
        {
            var contentControl = new ModuleGroupContentControl(this.CreateUsaHomePage());
            dragTabItem.Content = contentControl;
            _moduleGroupsManager.Add(contentControl);
            return contentControl;
        }

        /// <summary>
        /// Reuses cached content whose Tag equals dockingName, and builds it only for the three
        /// known names. A prefixed name goes to the container manager, and anything else gets an
        /// empty element. The empty element is not cached, so it is made again on each call.
        /// Tagging the result lets the next call with the same name find it.
        /// </summary>
        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.IsLumiItem = false;
            FrameworkElement target = _moduleGroupsManager.FirstOrDefault(item =>
            {
                string name = item.Tag as string;
                return name != null && string.Equals(dockingName, name);
            });
            if (dockingName == "Product.UsaHome")
            {
                if (target == null)
                {
                    target = CreateUsaHomeContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.Usa")
            {
                if (target == null) target = CreateUsaContent(dragTabItem);
            }
            else if (dockingName == UsaSecondAndThirdPageKeys.UsaETF)
            {
                if (target == null) target = CreateUsaEtfContent(dragTabItem);
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                target = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
                dragTabItem.Content = target;
            }

            if (target == null)
            {
                target = new FrameworkElement();
                dragTabItem.Content = target;
            }
            target.Tag = dockingName;
            return target;
        }
    }
}
