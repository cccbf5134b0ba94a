/*
 * Builds a trading page with a main chart beside a column of tape widgets. On first load it picks
 * either a one-column layout or a wider layout with two tape columns and a rank strip, based on a
 * service permission check. Selecting a security pushes it to every ISecuritySettable descendant
 * and to the bell, and starts a name request whose reply fills the title. The bell state drives
 * the shared border brush: flashing starts or stops a storyboard, and weak events rebuild that
 * brush and rebind it under the name "BorderSolidBrush". TradeInterfaces is gathered from the
 * logical tree on first read.
 */
using Weldalio.UI.Controls;
namespace Product.Voyager
{
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Quotes;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    internal partial class SuperTraderPage : WidgetLayout, IWeekEventListenerNode, Weldalio.Sdk.ITradeCollection
    {
        /// <summary>
        /// Brush whose color seeds solidBrush each time ForwardWeakEvent rebuilds it.
        /// </summary>
        private SolidColorBrush ModuleSoCoBru;
        /// <summary>
        /// Its From is reset to the module background color whenever the animated brush is
        /// replaced.
        /// </summary>
        private ColorAnimation colorAnm;
        private List<Field> DefaultRealTimeFields = new List<Field> { QuoteField.latest, QuoteField.open, QuoteField.rise_amount, QuoteField.high, QuoteField.rise_percentage, QuoteField.low, QuoteField.amplitude, QuoteField.average_price, QuoteField.latest_transaction_volume, QuoteField.price_to_earning_ratio, QuoteField.transaction_volume, QuoteField.turnover_rate };
        /// <summary>
        /// Border whose BorderBrush is switched to each new solidBrush.
        /// </summary>
        private Border border111 = new Border { Name = "border111", BorderThickness = new Thickness(1.0) };
        private DockPanel dockpanel_title = new DockPanel
        {
            LastChildFill = false,
            Height = 20.0,
            Margin = new Thickness(15.0, 0.0, 15.0, 0.0),
            VerticalAlignment = VerticalAlignment.Center
        };
        private WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");
        private TextBlock txt_title = new TextBlock();
        private Widget security_trend_chart;
        private Security _security;
        private Requestor _code_name_requestor;
        /// <summary>
        /// The only two fields requested for the title: full code and security name.
        /// </summary>
        private List<Field> _fields = new List<Field> { QuoteField.full_code, QuoteField.security_name };
        private RecursiveLayouter RootLayouter;
        /// <summary>
        /// Width 265 is used by the one-column layout; MakeLevel2Layout narrows it to 250.
        /// </summary>
        public Grid tape_grid = new Grid { Width = 265.0 };
        public Grid tape_grid2 = new Grid { Width = 250.0 };
        /// <summary>
        /// Stays null until TradeInterfaces is first read, and is never reset afterwards, so
        /// widgets added later are not picked up.
        /// </summary>
        private List<ITradeInterface> TradeInterfaces_widgets;
        public AnimatableBell Bell = new AnimatableBell();
        public Storyboard Bellstoryboard = new Storyboard();
        public DockPanel header_doc = new DockPanel
        {
            LastChildFill = true
        };
        /// <summary>
        /// Brush shared by the bell logic. Its color flips between the alert and module background
        /// colors, and ForwardWeakEvent replaces the whole instance.
        /// </summary>
        public SolidColorBrush solidBrush = new SolidColorBrush();

        /// <summary>
        /// Building the layout waits for the first Loaded event (InitPage).
        /// </summary>
        public SuperTraderPage()
        {
            this.Loaded += new RoutedEventHandler(this.InitPage);
        }

        /// <summary>
        /// Begin is called with isControllable true, so the later Stop(this) on the same containing
        /// object can halt the animation.
        /// </summary>
        public void BellFlashingEventHandle(object sender, bool flashing)
        {
            if (!flashing)
            {
                this.Bellstoryboard.Stop(this);
            }
            else
            {
                this.Bellstoryboard.Begin(this, true);
            }
        }

        /// <summary>
        /// A bad security is ignored but still returns true. Otherwise the security goes to the
        /// descendants, the page field, the bell and the title request, and the brush color follows
        /// the bell: Blue gives the alert color, anything else gives the module background.
        /// </summary>
        public override bool change_page_show_tab(KeyboardElfResultCastArgs args)
        {
            Security new_security = args.new_security;
            if (new_security.IsBad)
            {
                return true;
            }
            // If the layout is not built yet, no descendants are found. InitPage later pushes the
            // stored _security to them.
            foreach (ISecuritySettable settable in Helpers.find_logic_children<ISecuritySettable>(this))
            {
                settable.security = new_security;
            }
            this._security = new_security;
            this.Bell.security = new_security;
            if (this.Bell.BellImageType == ImageType.Blue)
            {
                this.solidBrush.Color = QuickSolidColorBrushes.Alert.Color;
            }
            else
            {
                this.solidBrush.Color = QuickSolidColorBrushes.ModuleBackground.Color;
            }
            this.request_code_name(new_security);
            return true;
        }

        private void CreateDefaultTapeGrid()
        {
            // Three auto-height rows hold the header, bid/ask board and status board. The star row
            // takes the remaining height for the trading history.
            this.tape_grid.AddRows(new GridLength[] { GridLength.Auto, GridLength.Auto, GridLength.Auto, new GridLength(100.0, GridUnitType.Star) });
            WidgetContainer widget2 = this.CreateDefaultTapeGridHeader();
            this.tape_grid.Children.Add(widget2);
            WidgetContainer element = this.CreateDefaultBidAskBoardWidget();
            Grid.SetRow(element, 1);
            this.tape_grid.Children.Add(element);
            WidgetContainer rank_board = this.create_status_board();
            Grid.SetRow(rank_board, 2);
            this.tape_grid.Children.Add(rank_board);
            WidgetContainer history = new WidgetContainer(true);
            // The widget must implement ITradeInterface, because the flag is set through an `as`
            // cast.
            Widget module = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
            (module as ITradeInterface).IsDataFromSuperTradeCache = true;
            module.CastGroup = WidgetGroups.InLayout;
            history.SetSingleWidget(module, "Common.Brief", "明细", Visibility.Visible);
            history.Margin = new Thickness(0.0, 0.0, 0.0, 1.0);
            Grid.SetRow(history, 3);
            this.tape_grid.Children.Add(history);
        }

        /// <summary>
        /// Needs RootLayouter to exist already. The title strip docks on top and, with
        /// LastChildFill, the layouter fills the rest.
        /// </summary>
        private DockPanel MakeTitle()
        {
            DockPanel panel = new DockPanel
            {
                LastChildFill = true
            };
            panel.Children.Add(this.dockpanel_title);
            panel.Children.Add(this.RootLayouter);
            DockPanel.SetDock(this.dockpanel_title, Dock.Top);
            DockPanel.SetDock(this.RootLayouter, Dock.Top);
            Label label = new Label {
                Content = this.QuitImage,
                BorderThickness = new Thickness(0.0),
                Margin = new Thickness(0.0, 0.0, 10.0, 0.0),
                ToolTip = "返回"
            };
            label.PreviewMouseLeftButtonDown += this.OnQuitMouseDown;
            // dockpanel_title has LastChildFill off, so the quit icon and title text are placed
            // left to right at their natural widths.
            this.dockpanel_title.Children.Add(label);
            this.dockpanel_title.Children.Add(this.txt_title);
            this.txt_title.SetFontSizeKey("FontSize.Biggest");
            this.txt_title.SetForegroundKey("Brush.TextHighlight");
            return panel;
        }

        private RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter { IsEditMode = false };
        }

        public void MakeLayout()
        {
            this.RootLayouter = this.MakeRootLayouter();
            // The chart side takes all star width and the tape side is Auto, so the tape column
            // keeps tape_grid's fixed width.
            this.RootLayouter.DivideToChilds(Dock.Left, new GridLength(100.0, GridUnitType.Star), GridLength.Auto);
            RecursiveLayouter child1 = this.RootLayouter.Child_1;
            RecursiveLayouter child0 = this.RootLayouter.Child_0;
            WidgetContainer element = this.CreateMainChartWidget();
            Grid.SetRow(element, 0);
            child0.SetContent(element);
            this.CreateDefaultTapeGrid();
            child1.SetContent(this.tape_grid);
            base.Content = this.MakeTitle();
        }

        /// <summary>
        /// The left side is split into the chart (star) above a fixed 180-pixel rank strip. The
        /// right side holds two 250-pixel tape columns, about 500 pixels in total. Unlike
        /// MakeLayout, this fills tape_grid through CreateLevel2TapeGrid rather than
        /// CreateDefaultTapeGrid.
        /// </summary>
        private void MakeLevel2Layout()
        {
            this.tape_grid.Width = 250.0;
            this.RootLayouter = this.MakeRootLayouter();
            this.RootLayouter.DivideToChilds(Dock.Left, new GridLength(100.0, GridUnitType.Star), GridLength.Auto);
            RecursiveLayouter child1 = this.RootLayouter.Child_1;
            RecursiveLayouter child0 = this.RootLayouter.Child_0;
            child0.DivideToChilds(Dock.Top, new GridLength(100.0, GridUnitType.Star), new GridLength(180.0, GridUnitType.Pixel));
            RecursiveLayouter child = child0.Child_0;
            RecursiveLayouter child4 = child0.Child_1;
            WidgetContainer element = this.CreateMainChartWidget();
            Grid.SetRow(element, 0);
            child.SetContent(element);
            Border border = this.CreateLevel2Rank();
            child4.SetContent(border);
            child1.DivideToChilds(Dock.Left, new GridLength(250.0, GridUnitType.Pixel), new GridLength(250.0, GridUnitType.Pixel));
            RecursiveLayouter child3 = child1.Child_1;
            child1.Child_0.SetContent(this.tape_grid);
            child3.SetContent(this.tape_grid2);
            this.CreateLevel2TapeGrid();
            base.Content = this.MakeTitle();
        }

        /// <summary>
        /// While the bell is Blue, nothing changes. For any other state, solidBrush is replaced by
        /// a new brush in the module background color and set on border111. Always returns true.
        /// </summary>
        bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            if (this.Bell.BellImageType != ImageType.Blue)
            {
                if (this.Bell.BellImageType != ImageType.Image)
                {
                    this.ModuleSoCoBru = QuickSolidColorBrushes.ModuleBackground;
                    this.solidBrush = new SolidColorBrush {
                        Color = this.ModuleSoCoBru.Color
                    };
                    this.border111.BorderBrush = this.solidBrush;
                }
                else
                {
                    // The storyboard must be stopped and the name freed before the new brush is
                    // registered. RegisterName rejects a name already in use, and UnregisterName
                    // needs it to be registered. Restarting afterwards makes the animation target
                    // the new brush, starting from the reset From color.
                    this.Bellstoryboard.Stop(this);
                    base.UnregisterName("BorderSolidBrush");
                    this.ModuleSoCoBru = QuickSolidColorBrushes.ModuleBackground;
                    this.solidBrush = new SolidColorBrush {
                        Color = this.ModuleSoCoBru.Color
                    };
                    this.border111.BorderBrush = this.solidBrush;
                    this.colorAnm.From = new Color?(this.ModuleSoCoBru.Color);
                    base.RegisterName("BorderSolidBrush", this.solidBrush);
                    this.Bellstoryboard.Begin(this, true);
                }
            }
            return true;
        }

        public void InitPage(object obj, EventArgs e)
        {
            // Unhooking first, together with the RootLayouter check, keeps the layout from being
            // built twice.
            this.Loaded -= new RoutedEventHandler(this.InitPage);
            if (this.RootLayouter != null)
            {
                return;
            }
            if (DataService.Current.auth_info.IsServicePermission(0x24, 1))
            {
                this.MakeLevel2Layout();
            }
            else
            {
                this.MakeLayout();
            }
            // Catches up descendants with any security chosen before the layout existed.
            foreach (ISecuritySettable settable in Helpers.find_logic_children<ISecuritySettable>(this))
            {
                settable.security = this._security;
            }
        }

        private void OnChartGroupFocusReturn(object sender, RoutedEventArgs e)
        {
            // The flag is only set while the chart is both visible and loaded.
            if (this.security_trend_chart.IsVisible && this.security_trend_chart.IsLoaded)
            {
                (this.security_trend_chart as IChartGroupConfigurable).foucs_return_to_chart_group = true;
            }
        }

        private void OnBellImageTypeChanged(Security sec, ImageType _type)
        {
            // Changes for other securities are ignored. solidBrush is changed in place, so the
            // border using it recolors directly.
            if (sec == this._security)
            {
                if (_type == ImageType.Blue)
                {
                    this.solidBrush.Color = QuickSolidColorBrushes.Alert.Color;
                }
                else
                {
                    this.solidBrush.Color = QuickSolidColorBrushes.ModuleBackground.Color;
                }
            }
        }

        private void OnQuitMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Carries the current security so the quotation page opens on the same one.
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs {
                new_security = this._security
            };
            BratenorData.add_cur_to_module_op("goto_page", default(BratenorInputDevice), default(BratenorUserInput));
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
        }

        private void request_code_name(Security security)
        {
            // Cancelling the pending request keeps a stale reply from overwriting the title for
            // the new security.
            if (this._code_name_requestor != null)
            {
                this._code_name_requestor.Cancel();
                this._code_name_requestor = null;
            }
            // For a bad security, no request is made and the title keeps its old text.
            if (!security.IsBad)
            {
                RealtimeRequestArgs args = new RealtimeRequestArgs(new Security[] { security }, this._fields);
                this._code_name_requestor = DataService.Current.Provider.SendRequest(args);
                this._code_name_requestor.DoneUI(delegate (Requestor _, ReplyData data) {
                    RealtimeReplyData data2 = data as RealtimeReplyData;
                    // If the reply lacks this security, the requestor is kept so a later reply can
                    // still fill the title.
                    if (data2.data.ContainsKey(security))
                    {
                        string str2 = data2.data[security][QuoteField.security_name].ValueAs<string>();
                        // For example, a security named N with code 600000 gives the title "N
                        // 600000 超级盘口".
                        this.txt_title.Text = str2 + " " + security.code.ToString() + " 超级盘口";
                        this._code_name_requestor.Cancel();
                        this._code_name_requestor = null;
                    }
                });
            }
        }

        /// <summary>
        /// Cached on first read. Returns the same list instance on each later call.
        /// </summary>
        public List<ITradeInterface> TradeInterfaces
        {
            get
            {
                if (this.TradeInterfaces_widgets == null)
                {
                    IEnumerable<ITradeInterface> enumerables = Helpers.find_logic_children<ITradeInterface>(this);
                    this.TradeInterfaces_widgets = new List<ITradeInterface>();
                    foreach (ITradeInterface @interface in enumerables)
                    {
                        this.TradeInterfaces_widgets.Add(@interface);
                    }
                }
                return this.TradeInterfaces_widgets;
            }
        }
    }
}
