/*
 * Shows, for the current futures security, an industry-chain diagram drawn on a canvas next to a
 * grid of related foreign securities, split by a draggable splitter. Setting Security, or the
 * widget becoming visible, runs UpdateCanvasAndSecurity. That method matches the upper-cased code
 * to pick a chain drawer with its chain table and a foreign-security list. UpdateCanvasAsync then
 * fetches quotes and draws, and HandleContentVisibility arranges the grid for whichever parts
 * matched. StartDataFeed requests and subscribes the current security, and each push redraws the
 * chain boxes. The splitter ratio is saved under "FutureChainRatio" and read back by InitView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Api.Quotes;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Column 0 of _grid holds the scroll viewer around the chain canvas, the Auto column 1 holds
    /// the splitter, and column 2 holds the security grid widget. Which of these stay children of
    /// _grid depends on whether _canvasData and _gridSecurities are null.
    /// </summary>
    public class FuturesProductChainsWidget : Widget, ISecuritySettable, ISetFields, IWeekEventLanguage
    {
        /// <summary>
        /// Starts as Security.BadSecurity, so StartDataFeed returns at once until a real security
        /// has been assigned.
        /// </summary>
        public Security _security = Security.BadSecurity;
        /// <summary>
        /// Records the id of the thread that builds the widget; IsUiThread compares against it so
        /// RequestQuotationAsync can decide whether to go through the Dispatcher.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// Chain table chosen in UpdateCanvasAsync's caller; IndustryChain.GetSecurities reads the
        /// chain's securities from it, and null means no diagram, which HandleContentVisibility
        /// uses to pick a layout.
        /// </summary>
        private Dictionary<string, Market> _canvasData = null;
        /// <summary>
        /// Drawer paired with _canvasData; drawing happens only when both are non-null.
        /// </summary>
        private IChainBase _chainBase = null;
        /// <summary>
        /// Foreign securities for the grid widget; null hides the grid. ClearCanvasAndGridData sets
        /// it to an empty list, and UpdateCanvasAndSecurity then reassigns it.
        /// </summary>
        private List<Security> _gridSecurities = null;
        /// <summary>
        /// Fixed size of 1300 by 250, so when column 0 is narrower the scroll viewer provides
        /// horizontal scrolling across the diagram.
        /// </summary>
        private Canvas _canvas = new Canvas()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Height = 250,
            Width = 1300
        };

        /// <summary>
        /// Its height matches the 155 set on _grid in InitView; its content is set to _canvas there
        /// and again in SetNoProduceChain.
        /// </summary>
        public ScrollViewer _scrollViewer = new ScrollViewer
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            Height = 155,
        };

        public Grid _grid = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Top
        };

        /// <summary>
        /// Created by CreateOuterInfoGrid during InitView, so it is set before any layout handler
        /// can run.
        /// </summary>
        private Widget _gridWidget;
        private GridSplitter Splitter = new GridSplitter()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Width = 1
        };

        /// <summary>
        /// Live subscriptions for the current security; stopped and cleared before every
        /// resubscribe and in StopDataFeed, so pushes for an earlier security stop arriving.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Fields requested for the foreign grid securities in SetGridSecurity; static, so every
        /// instance shares the same list.
        /// </summary>
        private static readonly List<QuoteField> _subscribeFieldList = new List<QuoteField>()
        {
            QuoteFields.security_name, QuoteFields.latest, QuoteFields.futures_rise_percentage, QuoteFields.futures_rise_amount, QuoteFields.transaction_volume,
            QuoteFields.position, QuoteFields.amplitude, QuoteFields.prev_close, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.pre_settlement,
            QuoteFields.settlement_price, QuoteFields.out_volume, QuoteFields.new_in_volume, QuoteFields.transaction_amount
        };

        /// <summary>
        /// Fields used for the current security's request and push subscription, and for the chain
        /// securities' quotes in GetCurrentDataAsync.
        /// </summary>
        private List<QuoteField> _subscribeFields = new List<QuoteField>()
        {
            QuoteFields.rise_percentage, QuoteFields.latest, QuoteFields.security_name, QuoteFields.pre_settlement
        };

        /// <summary>
        /// CreateDefaultLayout has to wrap _grid before InitView fills it with columns and
        /// children. The handlers are attached last, so no layout handler runs against a half-built
        /// grid.
        /// </summary>
        public FuturesProductChainsWidget(ViewableModule parentModule) : base(parentModule)
        {
            Child = CreateDefaultLayout();
            InitView();
            IsVisibleChanged += OnVisibleChangedAsync;
            this.SizeChanged += OnSizeChanged;
            this._scrollViewer.Loaded += _scrollViewer_Loaded;
        }

        /// <summary>
        /// Runs after the template is applied. It looks up a template part named Corner and, only
        /// if it is a Rectangle, paints it transparent; a template without that part is left alone.
        /// </summary>
        private void _scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            Rectangle rectangle = scrollViewer.Template.FindName("Corner", scrollViewer) as Rectangle;
            if (rectangle != null)
                rectangle.Fill = Brushes.Transparent;
        }

        /// <summary>
        /// Every resize recomputes the explicit widths that HandleContentVisibility copies from the
        /// grid, because those widths do not follow the columns on their own.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleContentVisibility();
        }

        /// <summary>
        /// Held by HandleBegininvoke around each non-push quote update.
        /// </summary>
        private readonly object _deferred_lock = new object();

        public bool IsUiThread
        {
            get
            {
                return UiThread == Thread.CurrentThread.ManagedThreadId;
            }
        }

        /// <summary>
        /// The setter does nothing for the same value or a null or bad security. Otherwise it
        /// clears the old drawings first, stores the value, and rebuilds only when visible; a
        /// hidden widget rebuilds later in OnVisibleChangedAsync.
        /// </summary>
        public Security Security
        {
            get
            {
                return this._security;
            }
            set
            {
                if ((_security == value) || Security.IsNullOrBad(value))
                    return;

                ClearCanvasAndGridData();
                this._security = value;
                if (IsVisible)
                    UpdateCanvasAndSecurity();
            }
        }


        /// <summary>
        /// Always reports false; assignments are discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// Showing the widget rebuilds the chain and grid for the current security. Hiding it
        /// clears the drawings and stops push jobs, but showing it does not restart the feed here;
        /// that is left to StartDataFeed.
        /// </summary>
        private async void OnVisibleChangedAsync(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                await UpdateCanvasAndSecurity();
            }
            else
            {
                ClearCanvasAndGridData();
                StopDataFeed();
            }
        }

        /// <summary>
        /// _gridSecurities becomes an empty list rather than null until the next
        /// UpdateCanvasAndSecurity reassigns it.
        /// </summary>
        private void ClearCanvasAndGridData()
        {
            _canvas.Children.Clear();
            _gridSecurities = new List<Security>();
        }

        /// <summary>
        /// Runs two separate first-match lookups on the same code: the first picks the drawer and
        /// chain table, the second picks the foreign grid list. For example, a code matching
        /// EngeryChemical1 gets an EngeryChemical drawer with the EngeryChemicalFull table. The
        /// grid part then runs independently, so a code can get a diagram, a grid, both or neither.
        /// </summary>
        private async Task UpdateCanvasAndSecurity()
        {
            // Upper-cased once so that every IsProduceChain test compares the same normalised
            // code.
            var securityCode = this._security.Code.ToString().ToUpperInvariant();
            if (_security != null)
            {
                // The option check comes first, so an option-market security gets no diagram even
                // if its code would match a chain.
                if (Weldalio.DataModel.Business.MarketTypeExtension.IsOption(_security.Market))
                {
                    _chainBase = null;
                    _canvasData = null;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.BlackMetal, securityCode))
                {
                    _chainBase = new BlackMetal();
                    _canvasData = IndustryChain.BlackMetalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.BlackMetal2, securityCode))
                {
                    _chainBase = new BlackMetal2();
                    _canvasData = IndustryChain.BlackMetalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemical1, securityCode))
                {
                    _chainBase = new EngeryChemical();
                    _canvasData = IndustryChain.EngeryChemicalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemical2, securityCode))
                {
                    _chainBase = new EngeryChemical2();
                    _canvasData = IndustryChain.EngeryChemicalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemical3, securityCode))
                {
                    _chainBase = new EngeryChemical4();
                    _canvasData = IndustryChain.EngeryChemicalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemical4, securityCode))
                {
                    _chainBase = new EngeryChemical3();
                    _canvasData = IndustryChain.EngeryChemicalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemical5, securityCode))
                {
                    _chainBase = new EngeryChemical4();
                    _canvasData = IndustryChain.EngeryChemicalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemical6, securityCode))
                {
                    _chainBase = new EngeryChemical6();
                    _canvasData = IndustryChain.EngeryChemicalFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce1, securityCode))
                {
                    _chainBase = new AgricultureProduce1();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce2, securityCode))
                {
                    _chainBase = new AgricultureProduce2();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce3, securityCode))
                {
                    _chainBase = new AgricultureProduce3();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce4, securityCode))
                {
                    _chainBase = new AgricultureProduce4();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce5, securityCode))
                {
                    _chainBase = new AgricultureProduce5();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce6, securityCode))
                {
                    _chainBase = new AgricultureProduce6();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce7, securityCode))
                {
                    _chainBase = new AgricultureProduce7();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce8, securityCode))
                {
                    _chainBase = new AgricultureProduce8();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureProduce9, securityCode))
                {
                    _chainBase = new AgricultureProduce9();
                    _canvasData = IndustryChain.AgricultureProduceFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.PreviousMetal, securityCode))
                {
                    // For precious and non-ferrous metals, the same IndustryChain member used for
                    // matching also serves as the chain table.
                    _chainBase = new PreciousMetal();
                    _canvasData = IndustryChain.PreviousMetal;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.StockIndex, securityCode))
                {
                    _chainBase = new StockIndex();
                    _canvasData = IndustryChain.StockAndBondFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.GovernmentBond, securityCode))
                {
                    _chainBase = new GovernmentBond();
                    _canvasData = IndustryChain.StockAndBondFull;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.NonFerrousMetal, securityCode))
                {
                    _chainBase = new NonFerrousMetal();
                    _canvasData = IndustryChain.NonFerrousMetal;
                }
                else
                {
                    // No match clears both fields, so the drawing guard below is skipped and
                    // HandleContentVisibility sees no diagram.
                    _canvasData = null;
                    _chainBase = null;
                }

                if (_canvasData != null && _chainBase != null)
                {
                    // Started without awaiting, so the grid lookup and layout below run while the
                    // chain quotes are still loading.
                    UpdateCanvasAsync();
                }

                if (Weldalio.DataModel.Business.MarketTypeExtension.IsOption(_security.Market))
                {
                    // Options get no foreign grid either, mirroring the first lookup.
                    _gridSecurities = null;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemicalForeign1, securityCode))
                {
                    _gridSecurities = IndustryChain.EngeryChemicalForeignSecurity1;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemicalForeign2, securityCode))
                {
                    _gridSecurities = IndustryChain.EngeryChemicalForeignSecurity2;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.EngeryChemicalForeign3, securityCode))
                {
                    _gridSecurities = IndustryChain.EngeryChemicalForeignSecurity3;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign1, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities1;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign2, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities2;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign3, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities3;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign4, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities4;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign5, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities5;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign6, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities6;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign7, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities7;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign8, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities8;
                }

                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign9, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities9;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.AgricultureForeign10, securityCode))
                {
                    _gridSecurities = IndustryChain.AgricultureSecurities10;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.NonFerrousMetal, securityCode))
                {
                    _gridSecurities = IndustryChain.NonFerrousMetalForeignSecurities;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.PreviousMetal, securityCode))
                {
                    _gridSecurities = IndustryChain.PreviousMetalForeignSecurities;
                }
                else if (IndustryChain.IsProduceChain(IndustryChain.StockIndex, securityCode))
                {
                    _gridSecurities = IndustryChain.StockIndexForeignSecurities;
                }
                else
                {
                    _gridSecurities = null;
                }

                // Grid data is requested only when a list matched; null leaves the grid widget as
                // it was.
                if (_gridSecurities != null)
                {
                    SetGridSecurity(_gridSecurities);
                }
                // Layout is chosen from the two lookups just made, even though the canvas may
                // still be drawing.
                HandleContentVisibility();
            }
        }


        /// <summary>
        /// Picks one of four arrangements from the nullness of _canvasData and _gridSecurities.
        /// With a grid only, or a canvas only, that element spans all three columns and the others
        /// are removed. With both, the canvas, splitter and grid sit in columns 0, 1 and 2. With
        /// neither, everything is removed and the placeholder is shown. Widths are set explicitly
        /// each time from the grid or column sizes.
        /// </summary>
        private void HandleContentVisibility()
        {
            if (_canvasData == null && (_gridSecurities != null))
            {
                Grid.SetColumn(_gridWidget, 0);
                Grid.SetColumnSpan(_gridWidget, 3);
                _grid.Children.Remove(_scrollViewer);
                _grid.Children.Remove(Splitter);

                if (!(_grid.Children.Contains(_gridWidget)))
                    _grid.Children.Add(_gridWidget);

                _scrollViewer.Visibility = Visibility.Collapsed;
                _gridWidget.Visibility = Visibility.Visible;
                Splitter.Visibility = Visibility.Collapsed;
                // Takes the grid's full rendered width from the last layout pass, because the
                // explicit Width overrides column sizing.
                _gridWidget.Width = _grid.RenderSize.Width;
            }
            else if ((_canvasData != null) && (_gridSecurities == null))
            {
                Grid.SetColumn(_scrollViewer, 0);
                Grid.SetColumnSpan(_scrollViewer, 3);
                _grid.Children.Remove(_gridWidget);
                _grid.Children.Remove(Splitter);

                if (!(_grid.Children.Contains(_scrollViewer)))
                    _grid.Children.Add(_scrollViewer);

                _scrollViewer.Visibility = Visibility.Visible;
                _gridWidget.Visibility = Visibility.Collapsed;
                Splitter.Visibility = Visibility.Collapsed;
                _scrollViewer.Width = _grid.RenderSize.Width;
            }
            else if ((_canvasData != null) && (_gridSecurities != null))
            {
                // Both parts are shown. Each child is added only if absent, since adding an
                // element that already belongs to the collection would throw.
                Grid.SetColumn(_scrollViewer, 0);
                Grid.SetColumnSpan(_scrollViewer, 1);
                Grid.SetColumn(Splitter, 1);
                Grid.SetZIndex(Splitter, 100);
                Grid.SetColumn(_gridWidget, 2);

                if (!(_grid.Children.Contains(_gridWidget)))
                    _grid.Children.Add(_gridWidget);

                if (!(_grid.Children.Contains(Splitter)))
                    _grid.Children.Add(Splitter);

                if (!(_grid.Children.Contains(_scrollViewer)))
                    _grid.Children.Add(_scrollViewer);

                _scrollViewer.Visibility = Visibility.Visible;
                _gridWidget.Visibility = Visibility.Visible;
                Splitter.Visibility = Visibility.Visible;
                // Copies the current column widths; for example, with the default 2:1 star ratio
                // and 901 px total, the canvas gets about 600 and the grid about 300 beside the 1
                // px splitter.
                _scrollViewer.Width = _grid.ColumnDefinitions[0].ActualWidth;
                _gridWidget.Width = _grid.ColumnDefinitions[2].ActualWidth;
            }
            else
            {
                // Everything is removed before SetNoProduceChain adds the scroll viewer back, so
                // that later Add does not find it already present.
                _grid.Children.Remove(_gridWidget);
                _grid.Children.Remove(Splitter);
                _grid.Children.Remove(_scrollViewer);
                _scrollViewer.Visibility = Visibility.Collapsed;
                _gridWidget.Visibility = Visibility.Collapsed;
                Splitter.Visibility = Visibility.Collapsed;

                SetNoProduceChain(_canvas);
            }
            // Forces a synchronous layout pass so RenderSize and the column ActualWidth values
            // reflect the new arrangement before the next size or drag handler reads them.
            this.UpdateLayout();
        }

        /// <summary>
        /// Requests realtime data for the list with the grid field set, then points the grid widget
        /// at a local-securities block holding exactly these securities, with no group and the
        /// produce-chain function.
        /// </summary>
        private async Task SetGridSecurity(List<Security> securityList)
        {
            RealtimeReplyData reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(securityList, _subscribeFieldList), _subscribeFieldList);

            (_gridWidget as IBlockSettable).block = Weldalio.Core.Blocks.local_securities;
            (_gridWidget as ILocalSecuritiesSettable).local_securities = securityList;
            (_gridWidget as IGroupable).CastGroup = WidgetGroups.NoGroup;
            (_gridWidget as IFunctionSettable).weldalio_func = weldalio_function.E_PRODUCE_CHAIN;

        }

        /// <summary>
        /// Builds the foreign-security grid through ModuleHost as a security grid widget, gives it
        /// the produce-chain function, and sets its board identity, default field security_name
        /// unsorted, and the local-securities block. The actual security list arrives later through
        /// SetGridSecurity.
        /// </summary>
        private Widget CreateOuterInfoGrid()
        {
            var widgetType = WidgetKeys.SecurityGrid;
            Widget outerInfoGrid = ModuleHost.CreateWidget(widgetType);
            (outerInfoGrid as IFunctionSettable).weldalio_func = weldalio_function.E_PRODUCE_CHAIN;
            (outerInfoGrid as IGroupable).CastGroup = WidgetGroups.NoGroup;
            outerInfoGrid.CastGroup = WidgetGroups.InLayout;
            (outerInfoGrid as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.hk_stock, string.Empty));
            (outerInfoGrid as IBoardTypeSettable).SetDefaultFields(Core.QuoteFields.security_name, Core.SortOrder.NoSort);
            (outerInfoGrid as IBlockSettable).block = Weldalio.Core.Blocks.local_securities;
            outerInfoGrid.Name = "外盘";
            return outerInfoGrid;
        }

        /// <summary>
        /// Builds a single Auto row with three columns: column 0 takes a saved star ratio, column 1
        /// is Auto for the splitter, and column 2 is 1 star. For example, a saved "1.50" gives the
        /// canvas 1.5 parts to the grid's 1, which is 60 to 40 percent of the width beyond the
        /// splitter.
        /// </summary>
        private void InitView()
        {
            this._grid.Height = 155;
            _grid.AddRows(new GridLength[] { GridLength.Auto });

            _gridWidget = CreateOuterInfoGrid();
            _scrollViewer.Content = _canvas;

            double preColumnDescWidthRatio = 0f;
            // A missing or unparsable value leaves the ratio at 0, which the next check replaces
            // with 2, making the canvas two thirds wide.
            double.TryParse(WeldalioFunctionManager.instance.GetValue("FutureChainRatio"), out preColumnDescWidthRatio);
            if (preColumnDescWidthRatio == 0f)
            {
                preColumnDescWidthRatio = 2;
            }
            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(preColumnDescWidthRatio, GridUnitType.Star) });
            _grid.Children.Add(_scrollViewer);
            Grid.SetColumn(_scrollViewer, 0);


            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            _grid.Children.Add(Splitter);
            Grid.SetColumn(Splitter, 1);
            Grid.SetZIndex(Splitter, 100);

            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            _grid.Children.Add(_gridWidget);
            Grid.SetColumn(_gridWidget, 2);

            // A 20 px minimum keeps either side from being dragged shut.
            _grid.ColumnDefinitions[0].MinWidth = 20d;
            _grid.ColumnDefinitions[2].MinWidth = 20d;
            // While dragging, copies the live column widths into the explicit element widths,
            // because those widths would otherwise stay at their old values. This happens only
            // when both parts are shown, and a zero width is never copied.
            Splitter.MouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Released)
                {
                    return;
                }

                if ((_canvasData != null) && (_gridSecurities != null))
                {
                    var widthStar = _grid.ColumnDefinitions[0].ActualWidth;
                    if (widthStar != 0)
                    {
                        _scrollViewer.Width = widthStar;
                    }

                    var widthStar2 = _grid.ColumnDefinitions[2].ActualWidth;
                    if (widthStar2 != 0)
                    {
                        _gridWidget.Width = widthStar2;
                    }
                }
            };

            // On release, stores column 0 width divided by column 2 width with two decimals, so
            // 600 over 300 saves "2.00"; InitView reads it back when the widget is next built. A
            // ratio of exactly 0 is not saved.
            Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                var widthRatio = _grid.ColumnDefinitions[0].ActualWidth / _grid.ColumnDefinitions[2].ActualWidth;
                if (widthRatio != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("FutureChainRatio", widthRatio.ToString("F2"));
                }
            };
        }

        /// <summary>
        /// Wraps _grid in a UserControl with the default font settings; the constructor uses it as
        /// Child.
        /// </summary>
        private UserControl CreateDefaultLayout()
        {
            UserControl content = new UserControl();
            content.Content = _grid;

            content.SetDefaultFontConfig();
            return content;
        }

        /// <summary>
        /// Always returns true and changes nothing.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Market changes are not acted on; the widget follows only the Security property.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// No-op; the field lists stay fixed.
        /// </summary>
        public void SetFields(string Key)
        {

        }

        /// <summary>
        /// Returns early for a null or bad security. Otherwise it stops existing jobs first, then
        /// fires a one-shot request that is not awaited and opens a new subscription.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(_security))
                return;

            StopDataFeed();

            RequestQuotationAsync();
            //订阅即时数据
            SubscribQuotation();

        }

        /// <summary>
        ///订阅即时数据
        /// </summary>
        private void SubscribQuotation()
        {
            (push_jobs)?.Stop();
            // Old jobs are stopped and dropped before resubscribing, so only one set of jobs ever
            // targets this widget.
            push_jobs.Clear();

            // A hidden widget gets no jobs, so push_jobs stays empty until a later call while
            // visible.
            if (IsVisible)
            {
                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { _security }, _subscribeFields);
                foreach (var j in jobs)
                {
                    // Every job feeds QuotationPushed, which filters for the current security.
                    j.Pushed += QuotationPushed;
                }
                push_jobs.AddRange(jobs);
            }
        }
        /// <summary>
        /// 订阅更新
        /// </summary>
        /// <param name="push_job"></param>
        /// <param name="rsp_v2"></param>

        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Skips pushes whose changed set does not include the current security.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
                return;

            GenericSubscribePushData pushData = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _subscribeFields);

            var datalist = pushData.find_data_by_security(_security);
            // No data for the security means nothing to redraw.
            if (datalist == null)
                return;

            // Invoke blocks the pushing thread until the UI thread has run the update.
            Dispatcher.Invoke(() =>
            {
                UpdateQuotation(datalist, true);
            });
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="datalist"></param>
        /// <param name="is_push"></param>
        private async void UpdateQuotation(Dictionary<Field, object> datalist, bool is_push)
        {
            // Redraws from fresh data for all chain securities rather than from datalist, so any
            // update for the main security refreshes every box on the canvas.
            UpdateDataAsync();
        }

        /// <summary>
        /// Data is fetched and drawn first, then the drawer applies its own canvas setup through
        /// SetCanvas.
        /// </summary>
        private async Task UpdateCanvasAsync()
        {
            if (_canvasData != null && _chainBase != null)
            {
                await UpdateDataAsync();
                _chainBase?.SetCanvas(_canvas);
            }
        }

        /// <summary>
        /// Snapshots the Borders already on the canvas after the fetch returns, lets the drawer add
        /// the new ones, adds the title, and only then removes the snapshot. The canvas is
        /// therefore never empty between two frames, and anything added after the snapshot stays.
        /// </summary>
        private async Task UpdateDataAsync()
        {
            if (_canvasData != null && _chainBase != null)
            {
                List<Security> securityList = IndustryChain.GetSecurities(_canvasData);

                var dataResponse = await GetCurrentDataAsync(securityList);
                var lastBorder = GetLastCanvasElementData();
                _chainBase?.UpdateData(_canvas, dataResponse, securityList, this._security);
                SetProduceChainTitle(_canvas);
                foreach (var item in lastBorder)
                {
                    _canvas.Children.Remove(item);
                }
            }
        }

        /// <summary>
        /// Copies the Border children into a separate list so the caller can remove them later
        /// without changing Children while enumerating it; a null canvas gives an empty list.
        /// </summary>
        private List<Border> GetLastCanvasElementData()
        {
            List<Border> resBorderList = new List<Border>();
            if (_canvas == null)
            {
                return resBorderList;
            }

            foreach (var item in _canvas.Children)
            {
                if ((item is Border) && (item as Border != null))
                {
                    resBorderList.Add(item as Border);
                }
            }
            return resBorderList;
        }

        private void SetProduceChainTitle(Canvas canvas)
        {
            // Title box drawn at 2,2 in the canvas's top-left corner.
            FuturesChain parameter = new FuturesChain()
            {
                SecurityName = "产业链及外盘",
                Top = 2,
                Left = 2,
            };
            PlotRectangle.SetTitleRectangle(parameter, canvas);
        }

        //无相关品种时的样式
        private void SetNoProduceChain(Canvas canvas)
        {
            // The caller has already removed the scroll viewer, so adding it back here spans all
            // three columns without duplicating it.
            _canvas.Children.Clear();
            _grid.Children.Add(_scrollViewer);
            Grid.SetRow(_scrollViewer, 0);
            Grid.SetColumnSpan(_scrollViewer, 3);
            _scrollViewer.Visibility = Visibility.Visible;
            // Widened by one RectangleGap past the grid's rendered width.
            _scrollViewer.Width = _grid.RenderSize.Width + FuturesChain.RectangleGap;
            _scrollViewer.Content = _canvas;

            // Places the message near the middle of the grid. With the 155 px grid height, Top is
            // 77.5 minus BiggerRectangleHeight, and Left is half the grid width minus two
            // RectangleGap.
            FuturesChain parameter = new FuturesChain()
            {
                SecurityName = "暂无关联品种",
                FontSize = 14,
                Top = _grid.RenderSize.Height / 2 - FuturesChain.BiggerRectangleHeight,
                Left = _grid.RenderSize.Width / 2 - FuturesChain.RectangleGap * 2,
            };
            PlotRectangle.SetTitleRectangle(parameter, canvas);
        }

        //从dataCenter拿数据
        private async Task<Dictionary<string, Dictionary<Field, object>>> GetCurrentDataAsync(IEnumerable<Security> security)
        {
            // Requests the chain securities through the cached realtime call with
            // _subscribeFields, then re-keys each entry by its code string, which is the form the
            // drawer's UpdateData receives. Codes must be distinct, because Add throws on a
            // repeated key.
            RealtimeReplyDataWithCache resp = new RealtimeReplyDataWithCache(
                 (await NewProtocol.DataCenter.RequestRealTimeV2WithCache(security, _subscribeFields)),
                _subscribeFields);
            var res = new Dictionary<string, Dictionary<Field, object>>();

            foreach (var item in (resp.Data as Dictionary<Security, Dictionary<Field, object>>))
            {
                res.Add(item.Key.Code.ToString(), item.Value);
            }
            return res;
        }

        //请求实时行情
        private async Task RequestQuotationAsync()
        {
            // One-shot request for the current security only; the response is reset once the reply
            // wrapper has been built from it.
            var rsp = await NewProtocol.DataCenter.RequestRealtimeV2(_security, _subscribeFields);

            RealtimeReplyData reply = new RealtimeReplyData(rsp, _subscribeFields);
            (rsp).Reset();

            // An empty reply leaves the canvas unchanged.
            if (reply.data.Count == 0)
                return;

            // Runs directly on the constructing thread; any other thread hands the reply to the
            // Dispatcher and waits.
            if (IsUiThread)
            {
                HandleBegininvoke(reply);
            }
            else
            {
                Dispatcher.Invoke(new Action<RealtimeReplyData>(HandleBegininvoke), reply);
            }
        }

        /// <summary>
        /// Looks up the reply for _security and refreshes under _deferred_lock. Any exception is
        /// caught and dropped, including a missing key when _security changed after the request.
        /// </summary>
        private void HandleBegininvoke(RealtimeReplyData reply)
        {
            try
            {
                lock (_deferred_lock)
                {
                    UpdateQuotation(reply.data[_security], false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops and clears every push job; it is called when the widget is hidden and before each
        /// StartDataFeed resubscribes.
        /// </summary>
        public override void StopDataFeed()
        {
            (push_jobs)?.Stop();
            push_jobs.Clear();
        }
    }
}
