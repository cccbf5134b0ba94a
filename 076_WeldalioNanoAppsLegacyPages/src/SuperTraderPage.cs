/*
 * Builds a trading page that shows one security's intraday chart next to its tape: order book,
 * quote status board and trade history. It offers two layouts, and which one is built depends on
 * whether the current auth passport reports Level2 rights when the page first loads. InitPage
 * builds the layout once, wraps it under a title bar, then pushes the stored security into every
 * ISecuritySettable in the logical tree; ChangePageShowTab later swaps the security across those
 * children, the bell and the title. A shared bordered header plays a theme storyboard while the
 * bell flashes, and theme changes restart that storyboard. TradeInterfaces gathers the
 * ITradeInterface children once and caches them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using MsLogicalTreeHelper = System.Windows.LogicalTreeHelper;
using Weldalio.Common;
using RecursiveLayouter = Weldalio.Common.RecursiveLayouter;
using Weldalio.Table.BaseModel;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Page type; its layout is not built in the constructor but on the first Loaded event.
    /// </summary>
    public class SuperTraderPage : WidgetLayout, ITradeCollection, IChangePageShowTab, INewThemeColorChangedInterface
    {
        /// <summary>
        /// One border is shared by the header, the bell flashing handler and the theme handler; the
        /// bell storyboard is begun and stopped on this element, so it must stay the same instance.
        /// </summary>
        Border StockWarnBorder = new Border() { BorderThickness = new Thickness(1) };
        /// <summary>
        /// create_status_board walks this list and indexes label_configs by position, so the 12
        /// fields here line up with the 12 LabelConfig entries there; adding a field without a
        /// matching config throws ArgumentOutOfRangeException in that loop. The blank lines group
        /// the fields in pairs, matching the board's two columns.
        /// </summary>
        readonly List<Field> DefaultRealTimeFields = new List<Field>
        {
            QuoteFields.latest,
            QuoteFields.open,
            QuoteFields.rise_amount,

            QuoteFields.high,
            QuoteFields.rise_percentage,

            QuoteFields.low,
            QuoteFields.amplitude,

            QuoteFields.average_price,
            QuoteFields.latest_transaction_volume,

            QuoteFields.price_to_earning_ratio,
            QuoteFields.transaction_volume,

            QuoteFields.turnover_rate
        };
        /// <summary>
        /// Set by CreateMainChartWidget; the menu and double-click handlers act on this chart.
        /// </summary>
        Widget security_trend_chart;
        DockPanel dockpanel_title = new DockPanel { LastChildFill = false, MinHeight = 20, Margin = new Thickness(15, 0, 15, 0), VerticalAlignment = VerticalAlignment.Center };
        WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");
        TextBlock txt_title = new TextBlock();
        /// <summary>
        /// Starts as BadSecurity and is replaced only by ChangePageShowTab with a valid security;
        /// InitPage pushes whatever it holds at load time to the children.
        /// </summary>
        Security _security = Security.BadSecurity;
        /// <summary>
        /// Requested by request_code_name; only security_name is read back from the reply.
        /// </summary>
        readonly List<QuoteField> _fields = new List<QuoteField>
        {
            QuoteFields.full_code,
            QuoteFields.security_name,
        };
        /// <summary>
        /// Default-layout width; MakeLevel2Layout narrows it to 250 to match its fixed 250-pixel
        /// cell.
        /// </summary>
        public Grid tape_grid = new Grid { Width = 265 };
        /// <summary>
        /// Filled and placed only by the Level2 layout.
        /// </summary>
        public Grid tape_grid2 = new Grid { Width = 250 };

        public AnimatableBell Bell = new AnimatableBell(ImageType.Semicircular);

        /// <summary>
        /// Doubles as the "already built" flag checked by InitPage.
        /// </summary>
        RecursiveLayouter RootLayouter;

        /// <summary>
        /// Lazily filled cache behind TradeInterfaces; null until first read.
        /// </summary>
        List<ITradeInterface> TradeInterfaces_widgets;

        public SuperTraderPage()
        {
            // Building waits for Loaded, so the Level2 check reads the token current at that
            // moment, not at construction.
            Loaded += InitPage;
        }

        public void InitPage(object obj, EventArgs e)
        {
            // Unsubscribing first makes the handler fire once; the RootLayouter check also stops a
            // second build if this public method is called directly.
            Loaded -= InitPage;

            if (RootLayouter != null)
            {
                return;
            }

            if (NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS())
            {
                MakeLevel2Layout();
            }
            else
            {
                MakeLayout();
            }

            // If ChangePageShowTab ran before load, no children existed yet and only _security was
            // stored; this loop applies it once the widgets exist.
            var TargetSetterItems = LogicTreeHelpers.FindLogicChildren<ISecuritySettable>(this);
            foreach (ISecuritySettable item in TargetSetterItems)
            {
                item.Security = _security;
            }
        }
        /// <summary>
        /// Creates the trend chart, wires its context menu and double-click navigation, and wraps
        /// it in a titled container with a 1-pixel bottom margin.
        /// </summary>
        WidgetContainer CreateMainChartWidget()
        {
            WidgetContainer widget_container = new WidgetContainer();

            security_trend_chart = ModuleHost.CreateWidget(WidgetKeys.SuperTraderChart);
            security_trend_chart.ContextMenu = ChartGroupFactory.InitCandleMenuItems(security_trend_chart as IChartRegisterable, FuncComponentConfigManager.Instance.GetTrendMenuItems(TrendMenuItemsTypes.SuperTrader, new List<IChartFunction>()));
            security_trend_chart.ContextMenuOpening += Security_trend_chart_ContextMenuOpening;
            security_trend_chart.CastGroup = WidgetGroups.InLayout;
            security_trend_chart.MouseDown += (sender, e) =>
            {
                // Single clicks return here and fall through to the chart's own handling; only a
                // second click navigates.
                if (e.ClickCount < 2)  return;
                // The navigation carries a fixed Security("", "05"), not the page's current
                // security.
                KeyboardElfResultCastArgs castArgs = new KeyboardElfResultCastArgs()
                {
                    new_security = new Security("", "05"),
                };

                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.DoubleClick);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, castArgs);
            };
            widget_container.SetSingleWidget(security_trend_chart, "Common.Func.Trend", "分时");
            widget_container.Margin = new Thickness(0, 0, 0, 1);

            return widget_container;
        }
        /// <summary>
        /// Before the chart menu shows, every IMenuItem entry is told the current security and the
        /// trend period.
        /// </summary>
        void Security_trend_chart_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var menu = (sender as FrameworkElement)?.ContextMenu;
            if (menu != null)
            {
                foreach (var item in menu.Items)
                {
                    // Separators carry no state to update and are skipped.
                    if (item is Separator) continue;
                    var iMeunItem = item as IMenuItem;
                    if (iMeunItem != null)
                    {
                        iMeunItem.OnNotifyContextMenuOpening(_security, Periods.trend);
                    }
                    else
                    {
                        // Setting Handled cancels showing the menu, but the loop keeps going, so
                        // later IMenuItem entries are still notified.
                        e.Handled = true;   //如果菜单项不能右键，不展示菜单
                    }
                }
            }
        }

        /// <summary>
        /// Puts a new header widget into the shared StockWarnBorder and starts listening for bell
        /// warnings; both layouts call this once per build.
        /// </summary>
        Border CreateDefaultTapeGridHeader()
        {
            //标题
            Widget LocalBriefWidget = ModuleHost.CreateWidget(WidgetKeys.NewSecurityHeader);
            (LocalBriefWidget as ISetFields).SetFields(string.Empty);
            (LocalBriefWidget as ITradeInterface).IsDataFromSuperTradeCache = true;
            // Every widget in the page gets the InLayout cast group.
            LocalBriefWidget.CastGroup = WidgetGroups.InLayout;
            StockWarnBorder.Child = LocalBriefWidget;
            StockWarnBorder.BorderBrush = Theme.SolidColorBrushes[BrushKeys.F1];
            Bell.FlashingEvent += BellFlashingEventHandle;
            // The flashing handler is attached before registering for warnings, so a warning
            // raised during registration is not missed.
            Bell.RegisterWarnTriggered();
            return StockWarnBorder;
        }
        /// <summary>
        /// Default order book: empty field set, placed directly in a tape grid row without a
        /// container.
        /// </summary>
        Widget CreateDefaultBidAskBoardWidget()
        {
            Widget BidAskBoard = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
            (BidAskBoard as ITradeInterface).IsDataFromSuperTradeCache = true;
            (BidAskBoard as ISetFields).SetFields(string.Empty);
            BidAskBoard.CastGroup = WidgetGroups.InLayout;
            return BidAskBoard;
        }
        /// <summary>
        /// Level2 order book: "level2" field set, wrapped in a titled container; the bare widget is
        /// returned as well so the caller can link it to the history widget.
        /// </summary>
        static (WidgetContainer, Widget) CreateLevel2BidAskBoardWidget()
        {
            WidgetContainer parent = new WidgetContainer();
            Widget BidAskBoard = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
            (BidAskBoard as ITradeInterface).IsDataFromSuperTradeCache = true;
            (BidAskBoard as ISetFields).SetFields("level2");

            parent.SetSingleWidget(BidAskBoard, "Common.Func.BidAskBoard", "买卖盘口");
            BidAskBoard.CastGroup = WidgetGroups.InLayout;
            parent.Margin = new Thickness(0, 0, 0, 1);
            return (parent, BidAskBoard);
        }
        /// <summary>
        /// Status board showing DefaultRealTimeFields as a label grid with 2 columns and 11 rows;
        /// each label width is computed from its field's display name.
        /// </summary>
        Widget create_status_board()
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            SecurityFieldAndLayouts fields_and_layouts = new SecurityFieldAndLayouts
            {
                Fields = DefaultRealTimeFields
            };
            // The layout is set to 2 columns and 11 rows; these counts are fixed here, not derived
            // from the 12 fields above.
            fields_and_layouts.LabelLayout.column_count = 2;
            fields_and_layouts.LabelLayout.row_count = 11;
            fields_and_layouts.LabelLayout.label_configs = new List<LabelConfig>
            {
                new LabelConfig( 0, true, FieldValueColor.RiseFall, FieldValueFormat.percent_v2, FieldValueColor.C3, false),
                new LabelConfig( 0, true, FieldValueColor.RiseFall, FieldValueFormat.percent_v2, FieldValueColor.C3, false),

                new LabelConfig( 0, true, FieldValueColor.RiseFall_v2, FieldValueFormat.percent_v2, FieldValueColor.C3, false),
                new LabelConfig( 0, true, FieldValueColor.RiseFall, FieldValueFormat.percent_v2, FieldValueColor.C3, false),

                new LabelConfig( 0, true, FieldValueColor.RiseFall_v2, FieldValueFormat.shrink_number_v2, FieldValueColor.C3, false),
                new LabelConfig( 0, true, FieldValueColor.RiseFall, FieldValueFormat.percent_v2, FieldValueColor.C3, false),

                new LabelConfig( 0, true, FieldValueColor.C2, FieldValueFormat.non_negative_percent_v2, FieldValueColor.C3, false),
                new LabelConfig( 0, true, FieldValueColor.RiseFall, FieldValueFormat.percent_v2, FieldValueColor.C3, false),

                new LabelConfig( 0, true, FieldValueColor.C2, FieldValueFormat.non_negative, FieldValueColor.C3, false),
                new LabelConfig( 0, true, FieldValueColor.C2, FieldValueFormat.non_negative_shrink_number_v2, FieldValueColor.C3, false),

                new LabelConfig( 0, true, FieldValueColor.C2, FieldValueFormat.non_negative, FieldValueColor.C3, false),
                new LabelConfig( 0, true, FieldValueColor.C2, FieldValueFormat.non_negative_percent_v2, FieldValueColor.C3, false),
            };

            //计算标签应有的宽度
            int index = 0;
            // Label widths are measured at the theme's normal font size with brush C2.
            double fontsize = Theme.Fonts.Normal;
            foreach (Field field in DefaultRealTimeFields)
            {
                QuoteField quote_field = field as QuoteField;
                FormattedText text = Theme.Fonts.MakeFormattedText(quote_field.DisplayName, Theme.Brushes[BrushKeys.C2], fontsize);
                // Each label plus its name is budgeted 120 pixels: a name measuring 48 pixels
                // leaves a label Width of 72.
                double labelwidth = 120 - text.Width;
                // Writes to label_configs by the same index as the field, which is why both lists
                // must keep the same order and length.
                fields_and_layouts.LabelLayout.label_configs[index].Width = labelwidth;
                index++;
            }

            (widget as IFieldLayoutsSettable).fields_and_layouts = fields_and_layouts;
            widget.CastGroup = WidgetGroups.InLayout;
            return widget;
        }
        /// <summary>
        /// Default tape: four rows holding the header, order book, status board, and the trade
        /// history, which takes all remaining height through the star row.
        /// </summary>
        void CreateDefaultTapeGrid()
        {
            // Widgets
            tape_grid.AddRows(
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto,
                new GridLength(100, GridUnitType.Star));

            // The header has no Grid.Row set, so it sits in row 0 by default.
            Border tape_grid_header = CreateDefaultTapeGridHeader();
            tape_grid.Children.Add(tape_grid_header);

            Widget bid_ask_widget = CreateDefaultBidAskBoardWidget();
            bid_ask_widget.SetValue(Grid.RowProperty, 1);
            bid_ask_widget.BorderThickness = new Thickness(0, 1, 0, 0);
            tape_grid.Children.Add(bid_ask_widget);

            Widget status_board = create_status_board();
            status_board.BorderThickness = new Thickness(0, 1, 0, 0);
            status_board.SetValue(Grid.RowProperty, 2);
            tape_grid.Children.Add(status_board);

            // Only the history widget is wrapped in a titled container in this layout.
            WidgetContainer parent = new WidgetContainer();
            Widget details_widget = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            (details_widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            details_widget.CastGroup = WidgetGroups.InLayout;

            parent.SetSingleWidget(details_widget, "Common.Brief", "明细");
            details_widget.BorderThickness = new Thickness(0, 1, 0, 0);
            parent.SetValue(Grid.RowProperty, 3);
            tape_grid.Children.Add(parent);

            ((bid_ask_widget as IFriendWidget)).FriendWidget = details_widget;
        }

        /// <summary>
        /// 二档LEVEL2买卖盘
        /// </summary>
        /// <returns></returns>
        Grid CreateLevel2Rank()
        {
            var res = new Grid();
            var rank = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            rank.CastGroup = WidgetGroups.InLayout;
            (rank as ITradeInterface).IsDataFromSuperTradeCache = true;
            (rank as ISetFields).SetFields("AllSell");
            rank.BorderThickness = new Thickness(0, 0, 1, 0);

            Helpers.LoopAction(1, () => {
                res.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
            });
            Helpers.LoopAction(2, () => {
                res.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });
            });

            res.Children.Add(rank);

            var rank2 = ModuleHost.CreateWidget(WidgetKeys.BidAskRankBoard);
            (rank2 as ITradeInterface).IsDataFromSuperTradeCache = true;
            (rank2 as ISetFields).SetFields("AllBuy");
            rank2.CastGroup = WidgetGroups.InLayout;
            res.Children.Add(rank2);
            rank2.SetValue(Grid.ColumnProperty, 1);

            return res;
        }

        /// <summary>
        /// LEVEL2行情
        /// </summary>
        void CreateLevel2TapeGrid()
        {
            tape_grid.AddRows(
               GridLength.Auto,
               GridLength.Auto,
               new GridLength(100, GridUnitType.Star));

            Border tape_grid_header = CreateDefaultTapeGridHeader();
            tape_grid.Children.Add(tape_grid_header);

            (WidgetContainer bid_ask_widget_container, Widget bid_ask_widget) = CreateLevel2BidAskBoardWidget();
            bid_ask_widget_container.SetValue(Grid.RowProperty, 1);
            tape_grid.Children.Add(bid_ask_widget_container);

            Widget details_widget = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            (details_widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            details_widget.CastGroup = WidgetGroups.InLayout;
            details_widget.BorderThickness = new Thickness(0, 1, 0, 0);
            details_widget.SetValue(Grid.RowProperty, 2);
            tape_grid.Children.Add(details_widget);

            (bid_ask_widget as IFriendWidget).FriendWidget = details_widget;

            tape_grid2.AddRows(
               GridLength.Auto,
               new GridLength(100, GridUnitType.Star));

            var status_board = create_status_board();
            // Here the status board draws a bottom border, since it sits above the details widget
            // instead of below the order book.
            status_board.BorderThickness = new Thickness(0, 0, 0, 1);

            tape_grid2.Children.Add(status_board);

            Widget big_trades_widget = ModuleHost.CreateWidget(WidgetKeys.TradingDetails);
            (big_trades_widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            (big_trades_widget as ISetBigTradeDetails).IsBigTradeMode = false;
            ((details_widget as IFriendWidget)).FriendWidget = big_trades_widget;
            big_trades_widget.CastGroup = WidgetGroups.InLayout;
            big_trades_widget.SetValue(Grid.RowProperty, 1);
            tape_grid2.Children.Add(big_trades_widget);
        }
        /// <summary>
        /// Level2版
        /// </summary>
        void MakeLevel2Layout()
        {
            // Matches the 250-pixel column that holds tape_grid below.
            tape_grid.Width = 250;
            RootLayouter = MakeRootLayouter();
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            // The names are crossed: root0 is ChildCell_1 and holds the tape grids, and root1 is
            // ChildCell_0 and holds the chart.
            var root0 = RootLayouter.ChildCell_1;
            var root1 = RootLayouter.ChildCell_0;

            //叠一层
            root1.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), new GridLength(180, GridUnitType.Pixel));

            var childLayout0 = root1.ChildCell_0;
            var childLayout1 = root1.ChildCell_1;

            WidgetContainer widget_container = CreateMainChartWidget();
            widget_container.SetValue(Grid.RowProperty, 0);
            childLayout0.SetContent(widget_container);
            Grid rank2 = CreateLevel2Rank();
            childLayout1.SetContent(rank2);

            root0.DivideToChilds(Dock.Left, new GridLength(250, GridUnitType.Pixel), new GridLength(250, GridUnitType.Pixel));

            var childLayoutA = root0.ChildCell_1;
            var childLayout2 = root0.ChildCell_0;
            // The grids are placed while still empty; CreateLevel2TapeGrid fills these same
            // instances afterwards.
            childLayout2.SetContent(tape_grid);
            childLayoutA.SetContent(tape_grid2);
            CreateLevel2TapeGrid();
            // Must come after RootLayouter is built, because MakeTitle adds RootLayouter to the
            // panel.
            base.Child = MakeTitle();
        }

        /// <summary>
        /// Default layout: the root is split into the chart cell and the tape cell, with tape_grid
        /// filled by CreateDefaultTapeGrid.
        /// </summary>
        public void MakeLayout()
        {
            RootLayouter = MakeRootLayouter();
            RootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            var root0 = RootLayouter.ChildCell_1;
            var root1 = RootLayouter.ChildCell_0;

            WidgetContainer widget_container = CreateMainChartWidget();
            widget_container.SetValue(Grid.RowProperty, 0);
            root1.SetContent(widget_container);

            CreateDefaultTapeGrid();
            root0.SetContent(tape_grid);
            // This handler is never removed, so theme colours are reapplied on every later Loaded.
            Loaded += OnThemeColorLoaded;
            base.Child = MakeTitle();
        }

        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            // Skips the work if the page is no longer loaded when the handler runs.
            if (IsLoaded)
            {
                HandleThemeColorChanged();
            }
        }
        /// <summary>
        /// Wraps the layout under a title bar with a separator and a close label. RootLayouter is
        /// the last child and LastChildFill is true, so it fills the remaining space despite its
        /// Top dock.
        /// </summary>
        DockPanel MakeTitle()
        {
            DockPanel main_panel = new DockPanel { LastChildFill = true };
            main_panel.Children.Add(this.dockpanel_title);
            Separator s = new Separator { Margin = new Thickness(0) };
            main_panel.AddChild(s, Dock.Top);
            main_panel.Children.Add(RootLayouter);
            DockPanel.SetDock(dockpanel_title, Dock.Top);
            DockPanel.SetDock(RootLayouter, Dock.Top);

            Label close = new Label();
            close.VerticalAlignment = VerticalAlignment.Center;
            close.Content = QuitImage;
            close.BorderThickness = ThickNessHelper.zero;
            close.Margin = new Thickness(0, 0, 10, 0);
            close.ToolTip = "返回";
            close.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // _security is read at click time, so returning to the quotation page carries the
                // currently shown security.
                KeyboardElfResultCastArgs castArgs = new KeyboardElfResultCastArgs()
                {
                    new_security = _security,
                };
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.SingleClick);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, castArgs);
            };
            this.dockpanel_title.Children.Add(close);
            // The title stays empty until request_code_name fills it.
            this.dockpanel_title.Children.Add(this.txt_title);
            this.txt_title.SetFontSizeKey(FontKeys.Bigger);
            this.txt_title.SetForegroundKey(BrushKeys.C1);
            return main_panel;
        }

        RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter();
        }

        /// <summary>
        /// Loaded from the theme on first flash and replaced on theme change; it stays null until
        /// the bell first flashes.
        /// </summary>
        public Storyboard Bellstoryboard { get; set; }
        public void BellFlashingEventHandle(object sender, bool flashing)
        {
            if (flashing)
            {
                if (Bellstoryboard == null)
                {
                    Bellstoryboard = Theme.Storyboards["Bellstoryboard"];
                }
                // Begun as controllable (the last argument is true), which is what allows the Stop
                // call below and in HandleThemeColorChanged to halt it.
                StockWarnBorder.BeginStoryboard(Bellstoryboard, HandoffBehavior.SnapshotAndReplace, true);
            }
            else
            {
                // A stop arriving before any flash finds no storyboard and does nothing.
                Bellstoryboard?.Stop(StockWarnBorder);
            }
        }

        /// <summary>
        /// Reapplies the border brush. If a storyboard was ever loaded, it stops that one and
        /// fetches the theme's current one, restarting it only if the bell is still flashing.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            StockWarnBorder.BorderBrush = Theme.SolidColorBrushes[BrushKeys.F1];
            if (Bellstoryboard != null)
            {
                Bellstoryboard.Stop(StockWarnBorder);
                Bellstoryboard = Theme.Storyboards["Bellstoryboard"];
                if (Bell.BellImageType == ImageType.Flashing)
                {
                    StockWarnBorder.BeginStoryboard(Bellstoryboard, HandoffBehavior.SnapshotAndReplace, true);
                }
            }
        }

        /// <summary>
        /// Always returns true, including when the new security is null or bad, in which case
        /// nothing changes. Otherwise the order is children, stored field, bell, then the title
        /// request.
        /// </summary>
        public bool ChangePageShowTab(KeyboardElfResultCastArgs args)
        {
            var SecuritySetterItems = LogicTreeHelpers.FindLogicChildren<ISecuritySettable>(this);
            Security new_security = args.new_security;
            if (Security.IsNullOrBad(new_security))
            {
                return true;
            }
            foreach (ISecuritySettable item in SecuritySetterItems)
            {
                item.Security = new_security;
            }

            this._security = new_security;
            Bell.Security = new_security;
            request_code_name(new_security);
            return true;
        }
        /// <summary>
        /// Fetches the security's name through the cached realtime request and sets the title text.
        /// </summary>
        async void request_code_name(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security }, this._fields));
            // With no entry for the security, the title keeps its previous text.
            if (!reply.Data.ContainsKey(security))
            {
                return;
            }

            string security_name = reply.Data[security][QuoteFields.security_name].ValueAsString();
            // For a name "ABC" and code "600000" the title becomes "ABC 600000 超级盘口".
            this.txt_title.Text = security_name + " " + security.Code.ToString() + " 超级盘口";
        }
        /// <summary>
        /// The first read fixes the list: widgets added to the tree later are not included. A read
        /// before the layout is built caches an empty list for good.
        /// </summary>
        public List<ITradeInterface> TradeInterfaces
        {
            get
            {
                if (TradeInterfaces_widgets != null)
                {
                    return TradeInterfaces_widgets;
                }
                IEnumerable<ITradeInterface> TradeInterfaces = LogicTreeHelpers.FindLogicChildren<ITradeInterface>(this);
                TradeInterfaces_widgets = new List<ITradeInterface>();
                foreach (ITradeInterface item in TradeInterfaces)
                {
                    TradeInterfaces_widgets.Add(item);
                }
                return TradeInterfaces_widgets;
            }
        }
    }
}
