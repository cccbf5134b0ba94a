/*
 * Draws a chart inside a WPF user control from data held by a ChartDataManager, and rebuilds the
 * render context, grid, axis, reference line, main series and legend on every render. Data changes
 * from the manager arrive through DataChanged and are moved onto the UI thread. There they adjust
 * the user X view range: a reset drops it, appends and updates auto-scroll when the view sits at
 * the right edge, and prepends shift a discrete view. After that the chart is redrawn and the
 * crosshair and tooltip are refreshed. _globalContext is built first by CreateRenderContext, and
 * the renderers, interaction controllers and hit testing all read it afterwards.
 * _userXScaleMin/_userXScaleMax override the data-derived X range once zoom/pan, auto-scroll or
 * keyboard navigation sets both of them. Empty-state text is drawn on its own overlay host and
 * dropped as soon as a render finds data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.Sdk;

namespace Weldalio.Widgets.ChartCore;

public class ChartContainer : UserControl, INewThemeColorChangedInterface, IDisposable
{
    /// <summary>
    /// Holds the main series drawing. Each render with data sizes it to the chart area and places
    /// it there, so the chart renderer draws in coordinates that start at 0,0.
    /// </summary>
    private VisualHost _chartVisualHost;
    /// <summary>
    /// Context in canvas coordinates from the last render that ran with a nonzero canvas size. It
    /// is null before the first such render and after Dispose. The grid and axis renderers, the
    /// interaction controllers, hit testing and the auto-scroll logic all read it.
    /// </summary>
    private RenderContext _globalContext;
    private ChartOptions _config;

    // Controllers
    private GridRenderer _gridRenderer;
    /// <summary>
    /// The grid and axis renderers are recreated on every render, while the three interaction
    /// controllers are created at most once and then handed each new context.
    /// </summary>
    private AxisRenderer _axisRenderer;
    private ChartRenderer _chartRenderer;
    private CrosshairController _crosshairController;
    private TooltipController _tooltipController;
    private ZoomPanController _zoomPanController;

    // Managers
    private ChartDataManager _dataManager;
    /// <summary>
    /// Exposes the manager so callers can push or replace data and reach its lock; this control
    /// reacts to those changes through DataChanged.
    /// </summary>
    public ChartDataManager DataManager => _dataManager;

    /// <summary>
    /// Subscriptions are forwarded to the data manager's own event, which the manager raises from
    /// TryTriggerHistoryRequest when CheckAndLoadIncrementalData finds the view near the oldest
    /// data.
    /// </summary>
    public event EventHandler<HistoryRequestEventArgs> RequestHistoryData
    {
        add => _dataManager.RequestHistoryData += value;
        remove => _dataManager.RequestHistoryData -= value;
    }

    // UI Components
    private StackPanel _legendPanel;

    // Performance Monitoring
    private PerformanceMonitor _perfMonitor;

    // Empty State
    private VisualHost _emptyStateHost;
    /// <summary>
    /// A non-empty _emptyStateTextContent marks the empty state as active, so Refresh and resizes
    /// redraw it. RenderChart sets it to null once it finds data.
    /// </summary>
    private string _emptyStateTextContent;
    private string _emptyStateColorKey;
    private double _emptyStateFontSize;

    // State
    public bool EnablePerformanceOptimization { get; set; } = true;
    /// <summary>
    /// Created in the field initializer so it already exists when InitializeComponent wires its
    /// events. The transparent background makes empty areas of the canvas hit-testable, so mouse
    /// moves register over them and not only over drawn shapes.
    /// </summary>
    private Canvas _canvas = new Canvas
    {
        Margin = new Thickness(0, 0, 8, 0),
        Background = Brushes.Transparent
    };

    public bool EnablePerformanceMonitoring { get; set; }
    /// <summary>
    /// The user view range is used only when both bounds have values; otherwise the X range comes
    /// from the data bounds. Zoom/pan, auto-scroll and keyboard navigation set it, and a data reset
    /// clears it.
    /// </summary>
    private double? _userXScaleMin = null;
    private double? _userXScaleMax = null;
    private bool _disposed = false;
    /// <summary>
    /// Starts true so the first appends auto-scroll. UpdateViewStatus recomputes it after every
    /// render that has data.
    /// </summary>
    private bool _isViewAtRightEdge = true;
    /// <summary>
    /// Maps series name to the bold value text in the legend so cursor moves can rewrite it. It is
    /// rebuilt with the legend; when two series share a name, the later one wins.
    /// </summary>
    private Dictionary<string, System.Windows.Controls.TextBlock> _legendValueBlocks = new Dictionary<string, System.Windows.Controls.TextBlock>();
    /// <summary>
    /// Set by arrow-key navigation. While it holds a value, ForceUpdateInteraction draws at this
    /// index instead of the mouse position, and mouse jitter under 3 px is ignored.
    /// </summary>
    private int? _manualCrosshairIndex = null;
    private Point _lastMousePos;

    /// <summary>
    /// The manager is created and subscribed before anything else. _config must be assigned before
    /// InitializeComponent because building the legend panel reads its alignment. Focusable lets
    /// the control receive the arrow keys.
    /// </summary>
    public ChartContainer(ChartOptions config)
    {
        _dataManager = new ChartDataManager();
        _dataManager.DataChanged += OnDataChanged;

        _config = config;
        InitializeComponent();
        Focusable = true;
    }

    /// <summary>
    /// Clicking takes keyboard focus so the arrow keys reach OnPreviewKeyDown.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);
        Focus();
    }

    /// <summary>
    /// Left and right arrows move the crosshair by one index. Marking the event handled stops the
    /// keys from reaching other handlers.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        if (!_config.Interaction.EnableKeyboardNavigation) return;

        if (e.Key == Key.Left || e.Key == Key.Right)
        {
            HandleCrosshairNavigation(e.Key == Key.Left ? -1 : 1);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Leaving the control drops keyboard focus, so arrow keys stop moving the crosshair until the
    /// next click.
    /// </summary>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);
        if (this.IsKeyboardFocusWithin)
        {
            Keyboard.ClearFocus();
        }
    }

    /// <summary>
    /// Builds a two-row grid with an auto-height legend row and a star-sized chart row. The canvas
    /// and the empty-state host share row 1, and the host is added later so it draws on top. The
    /// host is not hit-testable, so mouse events still reach the canvas. _chartVisualHost is not
    /// placed here; RenderChart adds it to the canvas when there is data.
    /// </summary>
    private void InitializeComponent()
    {
        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        // Legend
        _legendPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = _config.Visual.LegendAlignment,
            Margin = new Thickness(0, 0, 0, 8),
            Visibility = Visibility.Collapsed 
        };
        Grid.SetRow(_legendPanel, 0);
        grid.Children.Add(_legendPanel);

        _canvas.SizeChanged += OnCanvasSizeChanged;
        _canvas.MouseMove += OnCanvasMouseMove;
        _canvas.MouseLeave += OnCanvasMouseLeave;

        // Chart Visual Host
        _chartVisualHost = new VisualHost { ClipToBounds = true };
        Grid.SetRow(_canvas, 1);
        grid.Children.Add(_canvas);

        // 创建空状态专属的渲染层，置于图表之上
        _emptyStateHost = new VisualHost { IsHitTestVisible = false };
        Grid.SetRow(_emptyStateHost, 1);
        grid.Children.Add(_emptyStateHost);

        this.Content = grid;


        _perfMonitor = new PerformanceMonitor();
    }

    /// <summary>
    /// Clears the data, then stores the text settings and draws them. The text stays in force until
    /// a render finds data, so Refresh and resizes keep redrawing it.
    /// </summary>
    public void ShowEmptyState(string text, string colorKey, double fontSize)
    {
        Clear(); // 清理当前图表数据

        _emptyStateTextContent = text;
        _emptyStateColorKey = colorKey;
        _emptyStateFontSize = fontSize;

        RenderEmptyState();
    }

    /// <summary>
    /// Dispatcher.Invoke runs the refresh synchronously on the UI thread when called from another
    /// thread. The chart is drawn first, then the empty-state overlay on top of it.
    /// </summary>
    public void Refresh()
    {
        if (!CheckAccess()) { Dispatcher.Invoke(Refresh); return; }
        RenderChart();
        if (!string.IsNullOrEmpty(_emptyStateTextContent))
        {
            RenderEmptyState();
        }
    }

    /// <summary>
    /// 根据当前状态渲染空状态文字
    /// </summary>
    private void RenderEmptyState()
    {
        // The host is cleared first so repeated redraws leave exactly one text visual. A zero-size
        // canvas draws nothing, and OnCanvasSizeChanged redraws once layout gives it a size.
        if (_emptyStateHost == null) return;

        // 防止每次重绘都叠加多个 visual
        _emptyStateHost.Clear();

        if (string.IsNullOrEmpty(_emptyStateTextContent) || _canvas.ActualWidth == 0 || _canvas.ActualHeight == 0)
            return;

        // When no color key is given, the theme brush C2 is used.
        var brush = string.IsNullOrEmpty(_emptyStateColorKey) ? Theme.Brushes[BrushKeys.C2] : Theme.Brushes[_emptyStateColorKey];

        var formattedText = Helpers.MakeFormattedText(_emptyStateTextContent, brush, _emptyStateFontSize);
        
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
        {
            // Centers the text on the canvas. For example, a 400x300 canvas with 100x20 text draws
            // at (150, 140); text wider than the canvas gets a negative x.
            var x = (_canvas.ActualWidth - formattedText.Width) / 2;
            var y = (_canvas.ActualHeight - formattedText.Height) / 2;
            dc.DrawText(formattedText, new Point(x, y));
        }
        _emptyStateHost.AddVisual(visual);
    }

    /// <summary>
    /// Blocks the raising thread until the UI thread has handled the change. The view range is
    /// adjusted before RenderChart so that the render uses the adjusted range.
    /// </summary>
    private void OnDataChanged(object sender, DataChangedEventArgs e)
    {
        if (!CheckAccess()) { Dispatcher.Invoke(() => OnDataChanged(sender, e)); return; }

        switch (e.ChangeType)
        {
            case DataChangeType.Reset:
                // A reset drops the user range so the view falls back to the full data bounds.
                _userXScaleMin = null;
                _userXScaleMax = null;
                RenderChart();
                break;
            case DataChangeType.Append:
                HandleAppendOrUpdate(e.ChangeType);
                RenderChart();
                break;
            case DataChangeType.Update:
                HandleAppendOrUpdate(e.ChangeType);
                RenderChart(); // Refresh view
                break;
            case DataChangeType.Prepend:
                // Shift view range to compensate for inserted data
                if (_config.XAxis.Type == AxisType.Discrete && _userXScaleMin.HasValue && _userXScaleMax.HasValue)
                {
                    _userXScaleMin += e.AddedCount;
                    _userXScaleMax += e.AddedCount;
                    _zoomPanController?.ApplyAxisOffset(e.AddedCount);
                }

                // The zoom controller is given the freshly built context after the render so its
                // next pan or zoom starts from the shifted range.
                RenderChart();
                if (_globalContext != null)
                {
                    _zoomPanController?.UpdateContext(_globalContext);
                }

                // If the data is still insufficient after prepending, continue loading
                CheckAndLoadIncrementalData();
                break;
        }
        // Runs after every change so the crosshair, tooltip and legend values reflect the new data
        // without waiting for the mouse to move.
        ForceUpdateInteraction();
    }



    /// <summary>
    /// Redraws the interaction overlays either at the keyboard-selected index or at the current
    /// mouse position. Mouse.GetPosition returns a position even when the pointer is outside the
    /// canvas, and UpdateInteraction hides the overlays when the renderer reports no valid point
    /// there.
    /// </summary>
    private void ForceUpdateInteraction()
    {
        if (_canvas == null) { return; }
        if (_manualCrosshairIndex.HasValue)
        {
            UpdateInteractionByIndex(_manualCrosshairIndex.Value);
        }
        else
        {
            var pos = Mouse.GetPosition(_canvas);
            UpdateInteraction(pos);
        }
    }

    /// <summary>
    /// Only acts when the last render left the view at the right edge. It keeps the current view
    /// width and slides the view so its right end sits on the newest data. On a discrete axis with
    /// 100 points and a view width of 20, the new range is 79.5..99.5, half a slot past the last
    /// index. On other axes the right end is the last X value.
    /// </summary>
    private void HandleAppendOrUpdate(DataChangeType type)
    {
        if (_dataManager.Data.XValues.Count == 0) return;

        // Handle auto-scroll logic
        if (type == DataChangeType.Append || type == DataChangeType.Update)
        {
            if (_isViewAtRightEdge && _globalContext != null)
            {
                // Calculate current data bounds
                double dataMax = _config.XAxis.Type == AxisType.Discrete ? (_dataManager.Data.XValues.Count - 1) : _dataManager.Data.XValues.Last();
                double dataMin = _config.XAxis.Type == AxisType.Discrete ? 0 : _dataManager.Data.XValues.First();

                // Current view size
                double dataRange = dataMax - dataMin;
                double viewRange = _globalContext.XRange.Max - _globalContext.XRange.Min;

                // With a minimum visible range, a view wider than the data is kept as it is
                if (dataRange < viewRange && _config.XAxis.MinVisibleRange.HasValue) return;

                // Update view to show the latest data
                _userXScaleMax = _config.XAxis.Type == AxisType.Discrete ? (_dataManager.Data.XValues.Count - 0.5) : dataMax;
                _userXScaleMin = _userXScaleMax - viewRange;
            }
        }
    }
    /// <summary>
    /// Only forwards to the manager; the redraw follows from its DataChanged event.
    /// </summary>
    public void PushData(double xValue, Dictionary<string, double> newValues)
    {
        _dataManager.PushData(xValue, newValues);
    }

    public void Clear()
    {
        _dataManager.Clear();
    }

    /// <summary>
    /// The renderer is picked up on the next render. Without one, only the grid, axis, reference
    /// line and legend are drawn.
    /// </summary>
    public void SetRenderer(ChartRenderer renderer)
    {
        _chartRenderer = renderer;
    }

    /// <summary>
    /// A null argument is replaced with an empty ChartData, so the manager always receives an
    /// instance.
    /// </summary>
    public void SetData(ChartData data)
    {
        _dataManager.SetData(data ?? new ChartData());
    }

    /// <summary>
    /// The chart area is derived from the canvas's actual size, so every resize rebuilds the
    /// context and redraws, including the empty-state text.
    /// </summary>
    private void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e)
    {
        RenderChart();
        if (!string.IsNullOrEmpty(_emptyStateTextContent))
        {
            RenderEmptyState();
        }
    }

    /// <summary>
    /// Theme brushes are looked up during rendering, so a full refresh applies the new colors.
    /// </summary>
    public void HandleThemeColorChanged()
    {
        Refresh();
    }

    /// <summary>
    /// The steps run in this order: build the context, create the grid and axis renderers, draw the
    /// reference line, add the layers, attach the interaction controllers, draw the series, update
    /// the view status, and finally rebuild the legend. Nothing happens before layout gives the
    /// canvas a size, and in that case _globalContext keeps its previous value. The manager's read
    /// lock is held for the whole build and draw and is released in the finally block even if
    /// drawing throws.
    /// </summary>
    private void RenderChart()
    {
        if (_canvas == null || _chartVisualHost == null) return;
        if (_canvas.ActualWidth == 0 || _canvas.ActualHeight == 0) return;

        // Use Read Lock during rendering context creation and drawing to prevent data modification
        // Note: For high frequency updates, creating these objects allocation-heavy, but necessary for thread safety.
        _dataManager.Lock.EnterReadLock();
        try
        {
            // Clearing the canvas removes every layer, including whatever the crosshair and
            // tooltip controllers placed there, which is why those controllers are reattached
            // further down.
            _canvas.Children.Clear();
            _chartVisualHost.Clear();

            var data = _dataManager.Data;

            if (EnablePerformanceMonitoring)
            {
                _perfMonitor?.Start();
            }
            // Built before InitializeRenderers and RenderReferenceLine because both of them read
            // _globalContext.
            _globalContext = CreateRenderContext();

            InitializeRenderers();
            RenderReferenceLine();

            // With no data, only the reference line and the legend are produced.
            if (data.XValues.Count > 0)
            {
                // 数据存在，清除空状态标识
                if (!string.IsNullOrEmpty(_emptyStateTextContent))
                {
                    _emptyStateTextContent = null;
                    _emptyStateHost?.Clear();
                }
                if (_gridRenderer != null)
                {
                    _canvas.Children.Add(_gridRenderer.Host);
                    Panel.SetZIndex(_gridRenderer.Host, 0);
                    if (_config.Visual.ShowGrid) _gridRenderer.Render();
                }

                if (!_canvas.Children.Contains(_chartVisualHost))
                {
                    _canvas.Children.Add(_chartVisualHost);
                }
                // Layer order by z-index: grid and axis at 0, reference line at 10, series at 20.
                Panel.SetZIndex(_chartVisualHost, 20);

                if (_axisRenderer != null)
                {
                    _canvas.Children.Add(_axisRenderer.Host);
                    Panel.SetZIndex(_axisRenderer.Host, 0);
                    if (_config.Visual.ShowAxis) _axisRenderer.Render();
                }

                // Runs after the layers are added so the reattached crosshair and tooltip overlays
                // come after them on the canvas.
                InitializeInteractionControllers();

                // 3. Render Main Chart
                _chartVisualHost.Width = _globalContext.ChartArea.Width;
                _chartVisualHost.Height = _globalContext.ChartArea.Height;
                Canvas.SetLeft(_chartVisualHost, _globalContext.ChartArea.Left);
                Canvas.SetTop(_chartVisualHost, _globalContext.ChartArea.Top);

                var chartRenderContext = new RenderContext
                {
                    ChartArea = new Rect(0, 0, _chartVisualHost.Width, _chartVisualHost.Height),
                    XRange = _globalContext.XRange,
                    YRange = _globalContext.YRange,
                    YFormatter = _globalContext.YFormatter,
                    XFormatter = _globalContext.XFormatter,
                    XTooltipFormatter = _globalContext.XTooltipFormatter,
                    XValueFormatter = _globalContext.XValueFormatter,
                    DataBounds = _globalContext.DataBounds,
                    ConfigBounds = _globalContext.ConfigBounds,
                    HasMoreHistory = _globalContext.HasMoreHistory,
                    CategoryLabels = GetCategoryLabels(data),

                    // We need to recreate coordinate systems relative to the new coordinate space
                    XCoordinateSystem = CoordinateSystemFactory.CreateFromScale(
                        data,
                        0,
                        _chartVisualHost.Width,
                        _config.XAxis.Type,
                        _globalContext.XRange.Min,
                        _globalContext.XRange.Max
                    ),
                    YCoordinateSystem = CoordinateSystemFactory.CreateLinearSystem(
                        _chartVisualHost.Height,
                        0,
                        _globalContext.YRange.Min,
                        _globalContext.YRange.Max
                    )
                };

                if (_chartRenderer != null)
                {
                    _chartRenderer.Host = _chartVisualHost;
                    _chartRenderer.Context = chartRenderContext;
                    // The option only switches downsampling on; when it is false, the renderer's
                    // current setting is left as it is.
                    if (EnablePerformanceOptimization) _chartRenderer.EnableDownsampling = true;
                    _chartRenderer.Render(data, _config);
                }

                // Recorded after drawing so the next append knows whether to auto-scroll.
                UpdateViewStatus();
            }
            UpdateLegend();
        }
        finally
        {
            _dataManager.Lock.ExitReadLock();
        }
    }

    /// <summary>
    /// On a discrete axis, the view counts as at the right edge when its maximum is within 2 slots
    /// of Count - 0.5; with 100 points that means a maximum of at least 97.5. On other axes, the
    /// maximum must reach the last X value minus 10% of the view width; for a last X of 1000 and a
    /// width of 200, that is at least 980.
    /// </summary>
    private void UpdateViewStatus()
    {
        if (_globalContext == null || _dataManager.Data.XValues.Count == 0) return;

        // More robust check for being at the right edge
        if (_config.XAxis.Type == AxisType.Discrete)
        {
            _isViewAtRightEdge = _globalContext.XRange.Max >= (_dataManager.Data.XValues.Count - 0.5) - 2.0;
        }
        else
        {
            double lastX = _dataManager.Data.XValues.Last();
            double viewRange = _globalContext.XRange.Max - _globalContext.XRange.Min;
            // If the last data point is within 10% of the view range from the right edge
            _isViewAtRightEdge = _globalContext.XRange.Max >= (lastX - (viewRange * 0.1));
        }
    }

    /// <summary>
    /// The chart area is the canvas minus the layout margins, plus the axis space on the left and
    /// bottom when axes are shown, and it never goes below zero. For a 400x300 canvas with margins
    /// of 10, a left axis width of 40 and a bottom axis height of 20, the area is (50, 10, 340,
    /// 260). The X range is the data bounds unless both user bounds are set. The Y range may then
    /// be recomputed from only the visible points.
    /// </summary>
    private RenderContext CreateRenderContext()
    {
        var data = _dataManager.Data;
        var layout = _config.Layout;

        // 1. Calculate Chart Area (Inner area for data plotting) based on Layout margins
        double xLeft = layout.Margin.Left + (_config.Visual.ShowAxis ? layout.AxisLeftWidth : 0);
        double yTop = layout.Margin.Top;
        double xRight = layout.Margin.Right;
        double yBottom = layout.Margin.Bottom + (_config.Visual.ShowAxis ? layout.AxisBottomHeight : 0);

        var chartArea = new Rect(
            xLeft,
            yTop,
            Math.Max(0, _canvas.ActualWidth - xLeft - xRight),
            Math.Max(0, _canvas.ActualHeight - yTop - yBottom)
        );

        // 2. Determine Ranges
        var (dataMinX, dataMaxX, dataMinY, dataMaxY) = CalculateDataBounds();

        double finalMinX = dataMinX, finalMaxX = dataMaxX;

        if (_userXScaleMin.HasValue && _userXScaleMax.HasValue)
        {
            finalMinX = _userXScaleMin.Value;
            finalMaxX = _userXScaleMax.Value;

            if (_config.YAxis.AutoScaleVisibleRange)
            {
                var (visibleMinY, visibleMaxY) = CalculateVisibleYRange(finalMinX, finalMaxX);
                // double.MaxValue signals that the visible window has no finite values; in that
                // case the Y bounds from the full data are kept.
                if (visibleMinY != double.MaxValue)
                {
                    dataMinY = visibleMinY;
                    dataMaxY = visibleMaxY;

                    bool hasBarSeries = data != null && data.Series.Any(s => s.Type == SeriesType.Bar);
                    if (_config.YAxis.IncludeZero || hasBarSeries)
                    {
                        if (dataMinY > 0) dataMinY = 0;
                        if (dataMaxY < 0) dataMaxY = 0;
                    }

                    // A symmetric reference line centers the range on its value using the larger
                    // distance to either end. For example, center 0 with data from -2 to 5 gives
                    // -5..5.
                    if (_config.YAxis.ReferenceLine?.IsSymmetricCenter == true && !double.IsNaN(_config.YAxis.ReferenceLine.Value))
                    {
                        double center = _config.YAxis.ReferenceLine.Value;
                        double dist = Math.Max(Math.Abs(dataMaxY - center), Math.Abs(dataMinY - center));
                        if (dist == 0) dist = 1;
                        dataMinY = center - dist;
                        dataMaxY = center + dist;
                    }

                    // Padding comes last. A symmetric range is padded by the larger of the two
                    // margin ratios on both sides so it stays centered. Otherwise, a minimum of
                    // exactly 0 gets no bottom padding so the baseline sits on the axis. For
                    // example, 0..10 with a top ratio of 0.1 becomes 0..11.
                    double visibleRange = dataMaxY - dataMinY;
                    if (visibleRange == 0) visibleRange = 1;

                    if (_config.YAxis.ReferenceLine?.IsSymmetricCenter == true)
                    {
                        double margin = Math.Max(_config.YAxis.TopMarginRatio, _config.YAxis.BottomMarginRatio);
                        dataMinY -= visibleRange * margin;
                        dataMaxY += visibleRange * margin;
                    }
                    else
                    {
                        if (dataMinY != 0)
                        {
                            dataMinY -= visibleRange * _config.YAxis.BottomMarginRatio;
                        }
                        dataMaxY += visibleRange * _config.YAxis.TopMarginRatio;
                    }
                }
            }
        }

        var context = new RenderContext
        {
            ChartArea = chartArea,
            XRange = new AxisRange { Min = finalMinX, Max = finalMaxX },
            YRange = new AxisRange { Min = dataMinY, Max = dataMaxY },
            YFormatter = FormatterFactory.CreateValueFormatter(_config.YAxis.Format, 2)
        };

        // Numeric X axes use a NumberFormatter with N0 as the default format; every other data
        // type uses a time formatter. The tooltip formatter is chosen the same way.
        context.XFormatter = _config.XAxis.DataType != XAxisDataType.Number
            ? FormatterFactory.CreateTimeFormatter(_config.XAxis.LabelFormat)
            : new NumberFormatter(_config.XAxis.LabelFormat ?? "N0"); // Fallback for Number type axis

        context.XTooltipFormatter = _config.XAxis.DataType != XAxisDataType.Number
            ? FormatterFactory.CreateTimeFormatter(_config.XAxis.TooltipFormat)
            : new NumberFormatter(_config.XAxis.TooltipFormat ?? "N0");
        context.HasMoreHistory = _dataManager.HasMoreHistory;
        context.MinVisualRange = CalculateMinVisualRange(data);
        // DataBounds keeps the X bounds from the data, including bar padding. ConfigBounds holds
        // the fixed axis limits, with NaN where none is set.
        context.DataBounds = new AxisRange { Min = dataMinX, Max = dataMaxX };
        context.ConfigBounds = new AxisRange
        {
            Min = _config.XAxis.FixedMin ?? double.NaN,
            Max = _config.XAxis.FixedMax ?? double.NaN
        };

        context.CategoryLabels = GetCategoryLabels(data);

        // X maps from the chart area's left edge to its right edge. Y maps the minimum to the
        // bottom edge and the maximum to the top edge, so larger values appear higher.
        context.XCoordinateSystem = CoordinateSystemFactory.CreateFromScale(data, chartArea.Left, chartArea.Right, _config.XAxis.Type, finalMinX, finalMaxX);
        context.YCoordinateSystem = CoordinateSystemFactory.CreateLinearSystem(chartArea.Bottom, chartArea.Top, dataMinY, dataMaxY);

        return context;
    }

    /// <summary>
    /// Chooses the narrowest X span zooming may reach, in this order: the configured minimum, then
    /// the default for discrete and category axes, then ten times the average point spacing. For
    /// example, 11 points from 0 to 1000 have a spacing of 100, giving 1000. Fewer than two points,
    /// or a zero span, fall back to constants that depend on whether the X data is numeric.
    /// </summary>
    private double CalculateMinVisualRange(ChartData data)
    {
        if (_config.XAxis.MinVisibleRange.HasValue)
        {
            return _config.XAxis.MinVisibleRange.Value;
        }
        if (_config.XAxis.Type == AxisType.Discrete || _config.XAxis.Type == AxisType.Category)
        {
            return _config.XAxis.DefaultMinVisibleRange;
        }

        if (data == null || data.XValues.Count < 2)
        {
            return _config.XAxis.DataType == XAxisDataType.Number ? 1.0 : 5000.0;
        }

        double first = data.XValues.First();
        double last = data.XValues.Last();
        double range = Math.Abs(last - first);

        if (range <= 0)
        {
            return _config.XAxis.DataType == XAxisDataType.Number ? 1.0 : 5000.0;
        }

        return (range / (data.XValues.Count - 1)) * 10;
    }

    /// <summary>
    /// Reads labels from the data's metadata. A string array is returned as is, and any other
    /// string sequence is copied into an array. A missing key or an entry of another type yields an
    /// empty array.
    /// </summary>
    private static string[] GetCategoryLabels(ChartData data)
    {
        if (data == null || !data.Metadata.ContainsKey("CategoryLabels"))
            return Array.Empty<string>();

        var obj = data.Metadata["CategoryLabels"];
        if (obj is string[] arr) return arr;
        if (obj is IEnumerable<string> enumerable) return enumerable.ToArray();

        return Array.Empty<string>();
    }

    /// <summary>
    /// Only discrete and category axes narrow the scan to the visible indices. For example,
    /// 9.5..20.5 on 100 points scans indices 9 through 21. Other axis types scan every point. NaN
    /// and infinite values are skipped, and a series shorter than XValues stops at its own length.
    /// When nothing is found, the result stays at (MaxValue, MinValue).
    /// </summary>
    private (double visibleMinY, double visibleMaxY) CalculateVisibleYRange(double xMin, double xMax)
    {
        var data = _dataManager.Data;
        double visibleMinY = double.MaxValue;
        double visibleMaxY = double.MinValue;

        if (data == null || data.XValues.Count == 0)
        {
            return (visibleMinY, visibleMaxY);
        }

        int startIndex = 0;
        bool isDiscrete = _config.XAxis.Type == AxisType.Discrete || _config.XAxis.Type == AxisType.Category;
        int endIndex = data.XValues.Count - 1;
        
        if (isDiscrete)
        {
            startIndex = (int)Math.Floor(Math.Max(0, xMin));
            endIndex = (int)Math.Ceiling(Math.Min(data.XValues.Count - 1, xMax));
        }

        startIndex = Math.Max(0, startIndex);
        endIndex = Math.Min(data.XValues.Count - 1, endIndex);

        foreach (var series in data.Series)
        {
            if (series.Values.Count == 0) continue;

            for (int i = startIndex; i <= endIndex && i < series.Values.Count; i++)
            {
                double val = series.Values[i];
                if (double.IsNaN(val) || double.IsInfinity(val)) continue;
                if (val < visibleMinY) visibleMinY = val;
                if (val > visibleMaxY) visibleMaxY = val;
            }
        }

        return (visibleMinY, visibleMaxY);
    }

    /// <summary>
    /// X bounds come from the fixed limits first. Otherwise a discrete axis spans 0..Count-1, a
    /// category axis spans 0..Count, and other axes span the smallest to the largest X value. With
    /// no data the bounds are the fixed limits or 0..1. The Y bounds cover every finite value in
    /// every series, not just the visible ones.
    /// </summary>
    private (double minX, double maxX, double minY, double maxY) CalculateDataBounds()
    {
        var data = _dataManager.Data;
        bool isDiscrete = _config.XAxis.Type == AxisType.Discrete || _config.XAxis.Type == AxisType.Category;

        double minX, maxX;
        if (data == null || data.XValues.Count == 0)
        {
            minX = _config.XAxis.FixedMin ?? 0;
            maxX = _config.XAxis.FixedMax ?? 1;
        }
        else
        {
            minX = _config.XAxis.FixedMin ?? (isDiscrete ? 0 : data.XValues.Min());
            var maxBound = _config.XAxis.Type == AxisType.Category ? (double)data.XValues.Count : (double)(data.XValues.Count - 1);
            maxX = _config.XAxis.FixedMax ?? (isDiscrete ? maxBound : data.XValues.Max());
        }

        // Guarantees a positive span, so coordinate mapping never divides by zero.
        if (maxX <= minX) maxX = minX + 1;

        double minY = 0, maxY = 1;
        bool hasData = data != null && data.XValues.Count > 0;

        if (hasData)
        {
            var allValues = data.Series.SelectMany(s => s.Values)
                                       .Where(v => !double.IsNaN(v) && !double.IsInfinity(v))
                                       .ToList();
            if (allValues.Count > 0)
            {
                minY = allValues.Min();
                maxY = allValues.Max();
            }
        }
        else if (_config.YAxis.ReferenceLine != null && !double.IsNaN(_config.YAxis.ReferenceLine.Value))
        {
            // No data but reference line is set: use reference line for vertical scaling
            // We use a default 10% range around the reference line value to prevent clustering
            double refVal = _config.YAxis.ReferenceLine.Value;
            // With no data, the range is set to 10% either side of the reference value; for
            // example, 50 gives 45..55. A zero value cannot be scaled, so it uses -1..1 instead.
            if (refVal != 0)
            {
                minY = refVal * 0.9;
                maxY = refVal * 1.1;
            }
            else
            {
                minY = -1;
                maxY = 1;
            }
        }

        if (maxY <= minY) maxY = minY + 1;

        // BarSeries usually benefits from ensuring a zero-line baseline.
        bool hasBarSeries = hasData && data.Series.Any(s => s.Type == SeriesType.Bar);

        // Apply bar width margin: extend X bounds by one bar's worth of space
        // so first/last bars don't get clipped at chart edges.
        if (hasBarSeries)
        {
            double barMarginRatio = _config.XAxis.BarWidthRatio;
            // Bars get room at both ends. On a discrete axis with a ratio of 0.5 and 10 points,
            // 0..9 becomes -0.5..9.5. Other axes use the span divided by the point count as one
            // item's width.
            if (isDiscrete)
            {
                minX -= barMarginRatio;
                maxX += barMarginRatio;
            }
            else
            {
                double itemSpacing = (maxX - minX) / data.XValues.Count;
                minX -= itemSpacing * barMarginRatio;
                maxX += itemSpacing * barMarginRatio;
            }
        }

        // 应用最小可见的视距限制，防止基于纯数据计算的边界过窄
        if (_config.XAxis.MinVisibleRange.HasValue && (maxX - minX) < _config.XAxis.MinVisibleRange.Value)
        {
            // Only the maximum moves, so the view stays anchored at the data's start.
            maxX = minX + _config.XAxis.MinVisibleRange.Value;
        }

        // The zero inclusion, symmetric centering and padding below use the same steps as the
        // visible-range path in CreateRenderContext.
        if (_config.YAxis.IncludeZero || hasBarSeries)
        {
            if (minY > 0) minY = 0;
            if (maxY < 0) maxY = 0;
        }

        if (_config.YAxis.ReferenceLine?.IsSymmetricCenter == true && !double.IsNaN(_config.YAxis.ReferenceLine.Value))
        {
            double center = _config.YAxis.ReferenceLine.Value;
            double dist = Math.Max(Math.Abs(maxY - center), Math.Abs(minY - center));
            if (dist == 0) dist = 1;
            minY = center - dist;
            maxY = center + dist;
        }

        double yRange = maxY - minY;
        if (yRange == 0) yRange = 1;

        if (_config.YAxis.ReferenceLine?.IsSymmetricCenter == true)
        {
            double margin = Math.Max(_config.YAxis.TopMarginRatio, _config.YAxis.BottomMarginRatio);
            minY -= yRange * margin;
            maxY += yRange * margin;
        }
        else
        {
            if (minY != 0) minY -= yRange * _config.YAxis.BottomMarginRatio;
            maxY += yRange * _config.YAxis.TopMarginRatio;
        }

        return (minX, maxX, minY, maxY);
    }
    /// <summary>
    /// Fresh renderers and hosts are created on every render and bound to the current context and
    /// data; the previous hosts were already removed when the canvas was cleared.
    /// </summary>
    private void InitializeRenderers()
    {
        var data = _dataManager.Data;
        _gridRenderer = new GridRenderer
        {
            Host = new VisualHost(),
            Context = _globalContext,
            Options = _config,
            Data = data
        };

        _axisRenderer = new AxisRenderer
        {
            Host = new VisualHost(),
            Context = _globalContext,
            Options = _config,
            Data = data
        };
    }

    /// <summary>
    /// Each controller is created the first time its option is enabled and a context exists; after
    /// that it only receives each new context. The crosshair also re-reads theme colors, because
    /// theme changes arrive through Refresh and RenderChart.
    /// </summary>
    private void InitializeInteractionControllers()
    {
        if (_globalContext == null) return;

        // Crosshair
        if (_crosshairController == null && _config.Interaction.ShowCrosshair)
        {
            _crosshairController = new CrosshairController(_canvas, _globalContext);
        }
        else
        {
            _crosshairController?.UpdateContext(_globalContext);
            _crosshairController?.UpdateTheme();
        }
        // 重新挂载画布，确保总在最上层
        _crosshairController?.ReattachToCanvas();

        // Tooltip
        if (_tooltipController == null && _config.Interaction.ShowTooltip)
        {
            _tooltipController = new TooltipController(_canvas, _globalContext);
        }
        else
        {
            _tooltipController?.UpdateContext(_globalContext);
        }
        // 重新挂载画布，确保总在最上层
        _tooltipController?.ReattachToCanvas();

        // Zoom/Pan
        if (_zoomPanController == null && (_config.Interaction.EnableZoom || _config.Interaction.EnablePan))
        {
            _zoomPanController = new ZoomPanController(_canvas, _globalContext);
            // The handler reads the _globalContext field when the event fires, so it copies the
            // range of the context current at that moment into the user range, making later
            // renders keep the zoomed or panned view. It then redraws, checks whether the left
            // edge is near the oldest data so history can be requested, and redraws the overlays.
            _zoomPanController.ChartNeedsUpdate += (s, e) =>
            {
                _userXScaleMin = _globalContext.XRange.Min;
                _userXScaleMax = _globalContext.XRange.Max;

                RenderChart();
                CheckAndLoadIncrementalData();
                ForceUpdateInteraction();
            };
        }
        if (_zoomPanController != null)
        {
            _zoomPanController.UpdateContext(_globalContext);
            // Zoom and pan are switched on or off on every render to follow the current
            // configuration.
            if (_config.Interaction.EnableZoom)
            {
                _zoomPanController.EnableZoom();
            }
            else
            {
                _zoomPanController.DisableZoom();
            }
            if (_config.Interaction.EnablePan)
            {
                _zoomPanController.EnablePan();
            }
            else
            {
                _zoomPanController.DisablePan();
            }
        }
    }

    /// <summary>
    /// Rebuilds the legend from scratch. Each series gets a 7x2 color bar, its name, and a bold
    /// value text from LegendItemValueFormatter, which is blank when no formatter is set. The value
    /// texts are stored by name so cursor moves can rewrite them.
    /// </summary>
    private void UpdateLegend()
    {
        if (_legendPanel == null) return;
        _legendPanel.Children.Clear();
        _legendValueBlocks.Clear();

        if (!_config.Visual.ShowLegend)
        {
            _legendPanel.Visibility = Visibility.Collapsed;
            return;
        }

        var data = _dataManager.Data;
        if (data == null || data.Series.Count == 0)
        {
            if (_config.Visual.AlwaysShowLegend)
            {
                _legendPanel.Visibility = Visibility.Visible;
                // Add a hidden character as a spacer so the legend keeps its height
                _legendPanel.Children.Add(new TextBlock { Text = "P", Visibility = Visibility.Hidden, VerticalAlignment = VerticalAlignment.Center });
            }
            else
            {
                _legendPanel.Visibility = Visibility.Collapsed;
            }
            return;
        }

        _legendPanel.Visibility = Visibility.Visible;
        _legendPanel.HorizontalAlignment = _config.Visual.LegendAlignment;
        foreach (var series in data.Series)
        {
            var stack = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 0, 10, 0) };

            // Color Box
            var rect = new Rectangle { Width = 7, Height = 2, Fill = Theme.Brushes[series.Color], VerticalAlignment = VerticalAlignment.Center };
            stack.Children.Add(rect);

            // Name
            stack.Children.Add(new TextBlock
            {
                Text = series.Name,
                Foreground = Theme.Brushes[_config.Visual.AxisLabelColor],
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            });

            var valBlock = new TextBlock
            {
                Text = _config.Visual.LegendItemValueFormatter?.Invoke(series) ?? "",
                Foreground = Theme.Brushes[_config.Visual.AxisLabelColor],
                Margin = new Thickness(5, 0, 0, 0),
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center
            };
            stack.Children.Add(valBlock);
            _legendValueBlocks[series.Name] = valBlock;

            _legendPanel.Children.Add(stack);
        }
    }

    /// <summary>
    /// Hit-tests in plot space but draws overlays in canvas space. The crosshair is snapped to the
    /// X of the hit point. With a cursor formatter, legend values show that point; when nothing is
    /// hit, they revert to the idle formatter. The early return still releases the lock through the
    /// finally block.
    /// </summary>
    private void UpdateInteraction(Point pos)
    {
        // The mouse position is relative to the Canvas. We need to convert it to VisualHost (ChartArea) space.
        _dataManager.Lock.EnterReadLock();
        try
        {
            var data = _dataManager.Data;

            if (_globalContext == null || data == null || data.XValues.Count == 0) return;

            var posInChart = _globalContext.ToPlotSpace(pos);
            var dp = _chartRenderer?.GetDataPointAt(posInChart, data);

            if (dp != null && dp.IsValid)
            {
                double snappedX = _globalContext.XCoordinateSystem.GetDataPointX(dp.Index);

                _crosshairController?.Show(pos, snappedX, CalculateHighlightPoints(dp.Index));
                _tooltipController?.Show(pos, CreateTooltipData(dp));

                if (_config.Visual.LegendItemCursorFormatter != null)
                {
                    foreach (var s in data.Series)
                    {
                        if (_legendValueBlocks.TryGetValue(s.Name, out var valBlock))
                        {
                            if (dp.Index < s.Values.Count)
                            {
                                valBlock.Text = _config.Visual.LegendItemCursorFormatter(s, dp.Index);
                            }
                            else
                            {
                                valBlock.Text = "";
                            }
                        }
                    }
                }
            }
            else
            {
                _crosshairController?.Hide();
                _tooltipController?.Hide();
                foreach (var s in data.Series)
                {
                    if (_legendValueBlocks.TryGetValue(s.Name, out var valBlock))
                    {
                        valBlock.Text = _config.Visual.LegendItemValueFormatter?.Invoke(s) ?? "";
                    }
                }
            }
        }
        finally
        {
            _dataManager.Lock.ExitReadLock();
        }
    }

    /// <summary>
    /// After keyboard navigation, small mouse jitter is ignored. With the last position at (100,
    /// 50), a move to (102, 51) changes nothing, while a move to (104, 50) hands control back to
    /// the mouse. _lastMousePos is updated only when a move gets past this check. Panning is
    /// forwarded before the overlays are updated.
    /// </summary>
    private void OnCanvasMouseMove(object sender, MouseEventArgs e)
    {
        var pos = e.GetPosition(_canvas);

        // Keep the manual crosshair position unless the mouse moved significantly
        if (_manualCrosshairIndex.HasValue && Math.Abs(pos.X - _lastMousePos.X) < 3 && Math.Abs(pos.Y - _lastMousePos.Y) < 3)
        {
            return;
        }
        _manualCrosshairIndex = null;
        _lastMousePos = pos;

        var data = _dataManager.Data;
        if (_globalContext == null || data == null) return;

        if (_zoomPanController?.IsPanning == true)
        {
            _zoomPanController.HandleMouseMove(pos);
        }

        UpdateInteraction(pos);
    }

    /// <summary>
    /// The starting index is the keyboard index if one is set, otherwise the point under the mouse,
    /// otherwise the last point. The new index is clamped to the data, so pressing Left at index 0
    /// stays at 0. The view is scrolled, which may re-render, before the crosshair is drawn.
    /// </summary>
    private void HandleCrosshairNavigation(int direction)
    {
        var data = _dataManager.Data;
        if (data == null || data.XValues.Count == 0 || _globalContext == null) return;

        int currentIndex;
        if (_manualCrosshairIndex.HasValue)
        {
            currentIndex = _manualCrosshairIndex.Value;
        }
        else
        {
            var pos = Mouse.GetPosition(_canvas);
            var posInChart = _globalContext.ToPlotSpace(pos);
            var dp = _chartRenderer?.GetDataPointAt(posInChart, data);
            currentIndex = (dp != null && dp.IsValid) ? dp.Index : data.XValues.Count - 1;
        }

        int newIndex = Math.Max(0, Math.Min(data.XValues.Count - 1, currentIndex + direction));


        _manualCrosshairIndex = newIndex;

        EnsureIndexVisible(newIndex);
        UpdateInteractionByIndex(newIndex);
    }

    /// <summary>
    /// Scrolls without changing the view width and leaves a 5% margin. For example, with a view of
    /// 0..100 and a target X of 105, the margin is 5 and the new view is 10..110. Discrete and
    /// category axes use the index itself as the X value.
    /// </summary>
    private void EnsureIndexVisible(int index)
    {
        if (_globalContext == null || _globalContext.XRange == null) return;

        var data = _dataManager.Data;
        double xVal = (_config.XAxis.Type == AxisType.Discrete || _config.XAxis.Type == AxisType.Category) ? index : data.XValues[index];

        double oldMin = _globalContext.XRange.Min;
        double oldMax = _globalContext.XRange.Max;
        double oldRange = oldMax - oldMin;

        if (xVal < oldMin || xVal > oldMax)
        {
            // Shift view to show the index, keeping same range
            double buffer = (oldRange) * 0.05;
            if (xVal < oldMin)
            {
                _userXScaleMin = xVal - buffer;
                _userXScaleMax = _userXScaleMin + oldRange;
            }
            else
            {
                _userXScaleMax = xVal + buffer;
                _userXScaleMin = _userXScaleMax - oldRange;
            }
            RenderChart();
        }
    }

    /// <summary>
    /// Anchors the crosshair and tooltip at the snapped X and at the Y of the first series that has
    /// a non-NaN value at this index. When no series qualifies, the anchor is the vertical middle
    /// of the chart area.
    /// </summary>
    private void UpdateInteractionByIndex(int index)
    {
        var data = _dataManager.Data;
        if (_globalContext == null || data == null || index < 0 || index >= data.XValues.Count) return;

        if (_globalContext.XCoordinateSystem == null || _globalContext.YCoordinateSystem == null) return;

        // 1. Convert index to pixel X
        double snappedX = _globalContext.XCoordinateSystem.GetDataPointX(index);

        // 2. Convert data value to pixel Y for anchor (e.g., first series)
        double anchorY = _globalContext.ChartArea.Height / 2 + _globalContext.ChartArea.Top;
        var firstSeries = data.Series.FirstOrDefault(s => s.Values.Count > index && !double.IsNaN(s.Values[index]));
        if (firstSeries != null)
        {
            anchorY = _globalContext.YCoordinateSystem.ValueToPixel(firstSeries.Values[index]);
        }

        Point anchorPos = new Point(snappedX, anchorY);

        _crosshairController?.Show(anchorPos, snappedX, CalculateHighlightPoints(index));
        var dp = new DataPoint { Index = index, XValue = data.XValues[index] };
        _tooltipController?.Show(anchorPos, CreateTooltipData(dp));

        UpdateLegendCursor(index);
    }

    /// <summary>
    /// Series with fewer values than the index get blank text. Without a cursor formatter, the
    /// legend keeps its current text.
    /// </summary>
    private void UpdateLegendCursor(int index)
    {
        if (_config.Visual.LegendItemCursorFormatter != null)
        {
            var data = _dataManager.Data;
            foreach (var s in data.Series)
            {
                if (_legendValueBlocks.TryGetValue(s.Name, out var valBlock))
                {
                    if (index < s.Values.Count)
                    {
                        valBlock.Text = _config.Visual.LegendItemCursorFormatter(s, index);
                    }
                    else
                    {
                        valBlock.Text = "";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the overlays and restores the idle legend values. The keyboard index is left as it is.
    /// </summary>
    private void OnCanvasMouseLeave(object sender, MouseEventArgs e)
    {
        _crosshairController?.Hide();
        _tooltipController?.Hide();

        var data = _dataManager.Data;
        if (data != null)
        {
            foreach (var s in data.Series)
            {
                if (_legendValueBlocks.TryGetValue(s.Name, out var valBlock))
                {
                    valBlock.Text = _config.Visual.LegendItemValueFormatter?.Invoke(s) ?? "";
                }
            }
        }
    }

    /// <summary>
    /// Asks for older data once the view's left edge comes within 10% of the view width of the
    /// first point. For a discrete view 30 wide, the trigger is 3. For other axes with a first X of
    /// 1000 and a view width of 200, the trigger is 1020.
    /// </summary>
    private void CheckAndLoadIncrementalData()
    {
        var data = _dataManager.Data;
        if (data == null || data.XValues.Count == 0 || _globalContext == null) return;

        double triggerX;
        double currentMin = _globalContext.XRange.Min;
        double visibleRange = _globalContext.XRange.Range;

        if (_config.XAxis.Type == AxisType.Discrete)
        {
            // For discrete, trigger when we reach the first index (0) or its neighborhood
            // Use a 10% buffer of visible range from the "start"
            triggerX = 0 + visibleRange * 0.1;
        }
        else
        {
            // For time/number, trigger when we reach the oldest data point or its neighborhood
            triggerX = data.XValues[0] + visibleRange * 0.1;
        }

        if (currentMin <= triggerX)
        {
            _dataManager.TryTriggerHistoryRequest(currentMin);
        }
    }

    /// <summary>
    /// Only line and area series get highlight dots. Positions are in canvas coordinates from the
    /// global context, and series with fewer values than the index are skipped.
    /// </summary>
    private List<(string name, string color, Point point)> CalculateHighlightPoints(int index)
    {
        var data = _dataManager.Data;
        var points = new List<(string name, string color, Point point)>();
        if (data == null || index < 0 || index >= data.XValues.Count || _globalContext == null || _globalContext.XCoordinateSystem == null || _globalContext.YCoordinateSystem == null) return points;

        var seriesToHighlight = data.Series.Where(x => x.Type == SeriesType.Line || x.Type == SeriesType.Area);

        foreach (var series in seriesToHighlight)
        {
            if (index < series.Values.Count)
            {
                points.Add((series.Name, series.Color, new Point(
                    _globalContext.XCoordinateSystem.GetDataPointX(index),
                    _globalContext.YCoordinateSystem.ValueToPixel(series.Values[index])
                )));
            }
        }
        return points;
    }

    /// <summary>
    /// The title comes from, in order: the configured provider, the category label for the index on
    /// category axes, or the X value formatted with the tooltip formatter, falling back to the
    /// label formatter. One item is added per series that has a value at the index, formatted with
    /// the Y formatter.
    /// </summary>
    private TooltipData CreateTooltipData(DataPoint dp)
    {
        var data = _dataManager.Data;
        string title = null;

        if (_config.Interaction.TooltipTitleProvider != null)
        {
            title = _config.Interaction.TooltipTitleProvider(dp.XValue, dp.Index);
        }
        else
        {
            if (_config.XAxis.Type == AxisType.Category &&
                _globalContext?.CategoryLabels.Length > 0 &&
                dp.Index >= 0 && dp.Index < _globalContext.CategoryLabels.Length)
            {
                title = $"{_config.XAxis.Title}: {_globalContext.CategoryLabels[dp.Index]}";
            }
            else
            {
                // Use Tooltip formatter if available, otherwise fallback to Label formatter
                string xStr = _globalContext?.XTooltipFormatter?.Format(dp.XValue) ?? _globalContext?.XFormatter?.Format(dp.XValue);
                title = $"{_config.XAxis.Title}: {xStr}";
            }
        }

        var tooltipData = new TooltipData { Title = title };

        // Without a context there is no Y formatter, so only the title is returned.
        if (_globalContext == null) return tooltipData;

        foreach (var series in data.Series)
        {
            if (dp.Index < series.Values.Count)
            {
                tooltipData.Items.Add(new TooltipItem
                {
                    Name = series.Name,
                    Value = _globalContext.YFormatter?.Format(series.Values[dp.Index]) ?? "",
                    Color = series.Color
                });
            }
        }
        return tooltipData;
    }

    /// <summary>
    /// The line goes straight onto the canvas at z-index 10, between the grid and axis layers and
    /// the series. A non-symmetric line is drawn only when there is data.
    /// </summary>
    private void RenderReferenceLine()
    {
        if (_config.YAxis.ReferenceLine == null || _globalContext == null || _globalContext.YCoordinateSystem == null) return;

        var refLine = _config.YAxis.ReferenceLine;
        if (!refLine.IsSymmetricCenter && _dataManager.Data.XValues.Count <= 0) return; // Render if symmetric OR if there is data
        
        double y = _globalContext.YCoordinateSystem.ValueToPixel(refLine.Value);
        // When the value maps to NaN, the line falls back to the middle of the chart area for a
        // symmetric center, or to its bottom edge otherwise.
        if (double.IsNaN(y))
        {
            // Provide a base position when there is no data (e.g. Center = Top+Height/2, Tail = Top+Height)
            double center = _globalContext.ChartArea.Top + _globalContext.ChartArea.Height / 2;
            double tail = _globalContext.ChartArea.Top + _globalContext.ChartArea.Height;
            y = refLine.IsSymmetricCenter ? center : tail;
        }

        var line = new System.Windows.Shapes.Line
        {
            X1 = _globalContext.ChartArea.Left,
            Y1 = y,
            X2 = _globalContext.ChartArea.Right,
            Y2 = y,
            Stroke = Theme.Brushes[refLine.Color],
            StrokeThickness = refLine.Thickness
        };

        if (refLine.IsDashed)
        {
            // WPF measures dash lengths in multiples of the stroke thickness, so this gives equal
            // dashes and gaps.
            line.StrokeDashArray = new DoubleCollection { 4, 4 };
        }

        _canvas.Children.Add(line);
        Panel.SetZIndex(line, 10);
    }
    #region IDisposable Implementation

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaches the canvas handlers and the DataChanged subscription so neither can call back into
    /// this control, disposes the controllers and the manager, and drops the renderer, context and
    /// config references. _disposed is set on every call, including when disposing is false.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed && disposing)
        {
            if (_canvas != null)
            {
                _canvas.SizeChanged -= OnCanvasSizeChanged;
                _canvas.MouseMove -= OnCanvasMouseMove;
                _canvas.MouseLeave -= OnCanvasMouseLeave;
            }

            _crosshairController?.Dispose();
            _tooltipController?.Dispose();
            _zoomPanController?.Dispose();

            // 释放 各类管理器
            if (_dataManager != null)
            {
                _dataManager.DataChanged -= OnDataChanged;
                _dataManager.Dispose();
            }

            // Release references
            _chartRenderer = null;
            _globalContext = null;
            _config = null;
        }
        _disposed = true;
    }

    #endregion
}
