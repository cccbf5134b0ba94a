/*
 * Hosts the drawing layer of a chart: a canvas that holds line studies, text notes, statistics
 * rectangles and position lines as visuals in one ordered list, with a tool object for each
 * drawing mode. Mouse and key events are routed to the tool selected by the Tool property; the
 * tools then add, move or select items in the list. After every user action, UpdateState
 * recomputes the Can* flags from that list. Save and Load convert the list to and from an XML file
 * through serializable property objects chosen by numeric type ID. Load clears the list, adds the
 * stored items, then adds the optional position line, refreshes clipping and recomputes the flags.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System;
using System.Text;
using Weldalio.Sdk;
using System.IO;
using System.Timers;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    /// <summary>
    /// Draws its own visuals: VisualChildrenCount and GetVisualChild expose graphicsList, plus the
    /// text editor box as one extra child while a text note is being edited.
    /// </summary>
    public class DrawingCanvas : Canvas
    {
        /// <summary>
        /// Indexed by the integer value of ToolType; the constructor fills some slots and leaves
        /// the rest null, so every mouse handler checks its slot for null before use.
        /// </summary>
        public Tool[] tools;
        /// <summary>
        /// Kept outside the array as well, because the text editor box it owns takes part in child
        /// enumeration, double-click editing and HideTextbox.
        /// </summary>
        public ToolText toolText;
        /// <summary>
        /// Z-order list of everything drawn: a later index is drawn on top, and
        /// CancelCurrentOperation and get_pointer_rect rely on the item in progress being the last
        /// one.
        /// </summary>
        private VisualCollection graphicsList;
        /// <summary>
        /// Kept so is_drag can ask the pointer tool directly, without indexing the array.
        /// </summary>
        private ToolPointer toolPointer;
        /// <summary>
        /// Maps the numeric type IDs used in the XML file to display names; Load takes an object's
        /// name from here rather than from the stored LineName attribute, and holds the same 24 IDs
        /// that create_PropertiesGraphics_object_by_id recognizes.
        /// </summary>
        private Dictionary<int, string> dic_id_to_name = new Dictionary<int, string> {
            {16 ,"线段"},
            {49 ,"直线"},
            {48 ,"射线"},
            {62 ,"箭头线段"},
            {70 ,"圆"},
            {20 ,"矩形"},
            {54 ,"水平线"},
            {55 ,"垂直线"},
            {36 ,"平行线"},
            {26 ,"等周期线"},
            {58 ,"三浪线"},
            {57 ,"五浪线"},
            {56 ,"八浪线"},
            {98 ,"撑压分析线"},
            {99 ,"黄金分割线"},
            {23 ,"水平黄金分割"},
            {27 ,"斐波那契周期线"},
            {82 ,"江恩角度线"},
            {88 ,"幅度尺"},
            {79 ,"时间尺"},
            {89 ,"波浪尺"},
            {47 ,"通道线"},
            {81 ,"速阻线"},
            {67 ,"文字注释"}
        };

        /// <summary>
        /// Builds the tool table, hooks the mouse events, starts the list with the selection series
        /// and sets the default drawing colour, which a per-user config file may override.
        /// </summary>
        public DrawingCanvas()
        {
            // A VisualCollection created with this canvas as owner makes each added item a visual
            // child of the canvas.
            graphicsList = new VisualCollection(this);
            // 29 slots, matching the range check in the Tool setter and CancelCurrentOperation.
            tools = new Tool[29];

            toolPointer = new ToolPointer();
            tools[(int)ToolType.Pointer] = toolPointer;
            tools[(int)ToolType.Rectangle] = new ToolRectangle();
            tools[(int)ToolType.interval_statistics] = new ToolRactange_Interval_Analysis();
            tools[(int)ToolType.Ellipse] = new ToolEllipse();
            tools[(int)ToolType.Line] = new ToolLine();
            tools[(int)ToolType.SegmentLine] = new ToolSegLine();
            tools[(int)ToolType.CysxfxLine] = new ToolLine_ChengYa_Analysis();
            tools[(int)ToolType.GoldFgLine] = new ToolLine_Golden_Analysis();
            tools[(int)ToolType.WipeOut] = new ToolEraser();

            tools[(int)ToolType.HorizonLine] = new ToolHorizonLine();
            tools[(int)ToolType.VerticalLine] = new ToolVerticalLine();
            tools[(int)ToolType.ArrowLine] = new ToolArrowLine();
            tools[(int)ToolType.HalfLine] = new ToolHalfLine();
            tools[(int)ToolType.ParallelLine] = new ToolParallelLine();
            tools[(int)ToolType.FibonacciLine] = new ToolFibonacciLine();
            tools[(int)ToolType.GannLine] = new ToolGannLine();
            tools[(int)ToolType.PeriodLine] = new ToolPeriodLine();
            tools[(int)ToolType.FibPeriodLine] = new ToolFibPeriodLine();
            tools[(int)ToolType.ThreeLangLine] = new Tool3LangLine();
            tools[(int)ToolType.FiveLangLine] = new Tool5LangLine();
            tools[(int)ToolType.EightLangLine] = new Tool8LangLine();

            tools[(int)ToolType.amplitude_ruler] = new ToolAmplitudeRuler();
            tools[(int)ToolType.time_ruler] = new ToolTimeRuler();
            tools[(int)ToolType.WaveRuler] = new ToolWaveRuler();

            tools[(int)ToolType.ChannelLine] = new ToolChannelLine();
            tools[(int)ToolType.SpeedResistanceLine] = new ToolSpeedResistance();

            toolText = new ToolText(this);
            tools[(int)ToolType.Text] = toolText;

            // Clears the dashed focus rectangle WPF would otherwise draw when the canvas takes
            // keyboard focus.
            FocusVisualStyle = null;
            // Only move, up and capture loss are wired here; DrawingCanvas_MouseDown,
            // DrawingCanvas_KeyDown and DrawingCanvas_text_double_click are public and return
            // results, so they are called from outside the canvas.
            Loaded += DrawingCanvas_Loaded;
            MouseMove += DrawingCanvas_MouseMove;
            MouseUp += DrawingCanvas_MouseUp;
            LostMouseCapture += DrawingCanvas_LostMouseCapture;

            Children.Add(pop_helper);

            // The selection series is the first item in the list; plot_series removes it and puts
            // it back at index 0 so it stays below every drawn object.
            add_series(selected_series);

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler copies
            // the signal time and does its work on the UI dispatcher.
            textbox_focus_timer.Elapsed += (sender, e) =>
            {
                DateTime signal_time = e.SignalTime;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Ignores a tick that comes less than half an interval after the latest
                    // restart. Example: with the 500 ms interval, a restart at t=480 followed by a
                    // tick signalled at t=500 gives 20 < 250, so the flag stays false until the
                    // next tick near t=980.
                    if ((signal_time - this.textbox_focus_started).TotalMilliseconds < this.textbox_focus_timer.Interval / 2)
                        return;
                    // Lets focus be set again and stops the timer, so the flag is set once per
                    // HandleDoubleClick restart.
                    this.is_can_set_focus = true;
                    this.textbox_focus_timer.Stop();
                }));
            };

            string username = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;
            // Per-user path: the application base directory, then
            // users\<account>\DrawLine_New\config.ini.
            string config_file = AppDomain.CurrentDomain.BaseDirectory + "users\\" + username + "\\DrawLine_New\\" + "config.ini";
            // The theme brush supplies the default colour. Its string form is parsed back into a
            // Color, which works for a solid colour brush whose ToString yields a colour string.
            Brush defaultColor = Weldalio.UI.Theme.ResourceAs<Brush>("Brush.DrawLineModule");
            // The theme default is stored first, so it stays in effect whenever the file is
            // missing or has no colour entry.
            DrawingCanvas_instance.get_instance()._clr = (Color)ColorConverter.ConvertFromString(defaultColor.ToString());
            if (!System.IO.File.Exists(config_file)) return;
            StringBuilder strb = new StringBuilder(30);
            // Reads key "color" in section "config", with at most 30 characters; "-1" is the
            // fallback returned when the key is absent.
            ini_file.GetPrivateProfileString("config", "color", "-1", strb, 30, config_file);
            string result = strb.ToString();
            if (result == "-1") return;
            BrushConverter c = new BrushConverter();
            // The stored text must be a colour string ColorConverter accepts; any other text makes
            // ConvertFromString throw out of the constructor.
            DrawingCanvas_instance.get_instance()._clr = (Color)ColorConverter.ConvertFromString(result);
        }
        /// <summary>
        /// Registers the dependency properties and the routed event once per type; each property
        /// whose metadata has a callback pushes a new value to the canvas through HelperFunctions.
        /// </summary>
        static DrawingCanvas()
        {
            PropertyMetadata prop = new PropertyMetadata(ToolType.Pointer);
            ToolProperty = DependencyProperty.Register("Tool", typeof(ToolType), typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(1.0, LineWidthChanged);
            LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(System.Windows.Media.Colors.Yellow, ObjectColorChanged);
            ObjectColorProperty = DependencyProperty.Register("ObjectColor", typeof(Color),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(Theme.DefaultFontFamily.ToString(), TextFontFamilyNameChanged);
            TextFontFamilyNameProperty = DependencyProperty.Register("TextFontFamilyName", typeof(String),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(System.Windows.FontStyles.Normal, TextFontStyleChanged);
            TextFontStyleProperty = DependencyProperty.Register("TextFontStyle", typeof(FontStyle),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(System.Windows.FontWeights.Normal, TextFontWeightChanged);
            TextFontWeightProperty = DependencyProperty.Register("TextFontWeight", typeof(FontWeight),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(System.Windows.FontStretches.Normal, TextFontStretchChanged);
            TextFontStretchProperty = DependencyProperty.Register("TextFontStretch", typeof(FontStretch),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(14.0, TextFontSizeChanged);
            TextFontSizeProperty = DependencyProperty.Register("TextFontSize", typeof(double),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanUndoProperty = DependencyProperty.Register("CanUndo", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanRedoProperty = DependencyProperty.Register("CanRedo", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanSelectAllProperty = DependencyProperty.Register("CanSelectAll", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanUnselectAllProperty = DependencyProperty.Register("CanUnselectAll", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanDeleteProperty = DependencyProperty.Register("CanDelete", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanDeleteAllProperty = DependencyProperty.Register("CanDeleteAll", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanMoveToFrontProperty = DependencyProperty.Register("CanMoveToFront", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanMoveToBackProperty = DependencyProperty.Register("CanMoveToBack", typeof(bool),
              typeof(DrawingCanvas), prop);

            prop = new PropertyMetadata(false);
            CanSetPropertiesProperty = DependencyProperty.Register("CanSetProperties", typeof(bool),
              typeof(DrawingCanvas), prop);

            // Bubbling event raised from the IsDirty setter; handlers attach through the
            // IsDirtyChanged event accessors.
            IsDirtyChangedEvent = EventManager.RegisterRoutedEvent("IsDirtyChangedChanged",
              RoutingStrategy.Bubble, typeof(DependencyPropertyChangedEventHandler), typeof(DrawingCanvas));
        }
        /// <summary>
        /// Selects the active tool; every mouse handler indexes tools by this value.
        /// </summary>
        public ToolType Tool
        {
            get { return (ToolType)GetValue(ToolProperty); }
            set
            {
                // Before switching, the current tool, if it is a ToolObject, removes its dashed
                // lines from the canvas. This also runs when the new value is out of range and the
                // switch is then refused.
                if (tools[(int)this.Tool] is ToolObject)
                {
                    (tools[(int)this.Tool] as ToolObject).clear_all_dash_line(this);
                }
                // Values outside 0..28 are ignored and the previous tool stays active.
                if ((int)value >= 0 && (int)value < 29)
                {
                    SetValue(ToolProperty, value);

                    // The cursor comes from the newly set tool, because this.Tool already returns
                    // the new value after SetValue.
                    tools[(int)this.Tool].SetCursor(this);
                    // Tools whose enum value lies between CysxfxLine and GoldFgLine, both
                    // included, also start an automatic line as soon as they are selected.
                    if ((int)value >= (int)ToolType.CysxfxLine && (int)value <= (int)ToolType.GoldFgLine)
                        tools[(int)this.Tool].Add_Atuo_DrawLine(this);
                }
            }
        }
        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            // Raises IsDirtyChanged on every assignment, even when the value does not change.
            internal set
            {
                SetValue(IsDirtyProperty, value);
                RoutedEventArgs args = new RoutedEventArgs(IsDirtyChangedEvent);
                RaiseEvent(args);
            }
        }
        public bool CanUndo
        {
            get { return (bool)GetValue(CanUndoProperty); }
            internal set { SetValue(CanUndoProperty, value); }
        }
        public bool CanRedo
        {
            get { return (bool)GetValue(CanRedoProperty); }
            internal set { SetValue(CanRedoProperty, value); }
        }
        public bool CanSelectAll
        {
            get { return (bool)GetValue(CanSelectAllProperty); }
            internal set { SetValue(CanSelectAllProperty, value); }
        }
        public bool CanUnselectAll
        {
            get { return (bool)GetValue(CanUnselectAllProperty); }
            internal set { SetValue(CanUnselectAllProperty, value); }
        }
        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            internal set { SetValue(CanDeleteProperty, value); }
        }
        public bool CanDeleteAll
        {
            get { return (bool)GetValue(CanDeleteAllProperty); }
            internal set { SetValue(CanDeleteAllProperty, value); }
        }
        public bool CanMoveToFront
        {
            get { return (bool)GetValue(CanMoveToFrontProperty); }
            internal set { SetValue(CanMoveToFrontProperty, value); }
        }
        public bool CanMoveToBack
        {
            get { return (bool)GetValue(CanMoveToBackProperty); }
            internal set { SetValue(CanMoveToBackProperty, value); }
        }
        public bool CanSetProperties
        {
            get { return (bool)GetValue(CanSetPropertiesProperty); }
            internal set { SetValue(CanSetPropertiesProperty, value); }
        }
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Applies the new width to the canvas via HelperFunctions.ApplyLineWidth; the same pattern
        /// holds for the colour and text font callbacks below.
        /// </summary>
        private static void LineWidthChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyLineWidth(property as DrawingCanvas, (property as DrawingCanvas).LineWidth,
              true);
        }
        /// <summary>
        /// Passes the colour of the DrawingCanvas_instance singleton, not the ObjectColor of the
        /// canvas that raised the change.
        /// </summary>
        private static void ObjectColorChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyColor(property as DrawingCanvas, DrawingCanvas_instance.get_instance().ObjectColor, true);
        }
        public string TextFontFamilyName
        {
            get { return (string)GetValue(TextFontFamilyNameProperty); }
            set { SetValue(TextFontFamilyNameProperty, value); }
        }
        private static void TextFontFamilyNameChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyFontFamily(property as DrawingCanvas, (property as DrawingCanvas).TextFontFamilyName, true);
        }
        public FontStyle TextFontStyle
        {
            get { return (FontStyle)GetValue(TextFontStyleProperty); }
            set { SetValue(TextFontStyleProperty, value); }
        }
        private static void TextFontStyleChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyFontStyle(property as DrawingCanvas, (property as DrawingCanvas).TextFontStyle, true);
        }
        public FontWeight TextFontWeight
        {
            get { return (FontWeight)GetValue(TextFontWeightProperty); }
            set { SetValue(TextFontWeightProperty, value); }
        }
        private static void TextFontWeightChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyFontWeight(property as DrawingCanvas, (property as DrawingCanvas).TextFontWeight, true);
        }
        public FontStretch TextFontStretch
        {
            get { return (FontStretch)GetValue(TextFontStretchProperty); }
            set { SetValue(TextFontStretchProperty, value); }
        }
        private static void TextFontStretchChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyFontStretch(property as DrawingCanvas, (property as DrawingCanvas).TextFontStretch, true);
        }
        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }
        private static void TextFontSizeChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            HelperFunctions.ApplyFontSize(property as DrawingCanvas, (property as DrawingCanvas).TextFontSize, true);
        }
        /// <summary>
        /// Wraps the routed event so it can be subscribed with ordinary += syntax.
        /// </summary>
        public event RoutedEventHandler IsDirtyChanged
        {
            add { AddHandler(IsDirtyChangedEvent, value); }
            remove { RemoveHandler(IsDirtyChangedEvent, value); }
        }
        /// <summary>
        /// True while the pointer tool reports a drag in progress.
        /// </summary>
        public bool is_drag()
        {
            return toolPointer.is_drag();
        }
        /// <summary>
        /// Series that draws the range chosen with the pointer; plot_series adds, feeds and removes
        /// it.
        /// </summary>
        private selected_ractange_series selected_series = new selected_ractange_series();
        /// <summary>
        /// Window showing interval statistics; created by create_statistic_window and set back to
        /// null when it closes.
        /// </summary>
        public WeldalioWindow result_statistic_window;
        /// <summary>
        /// When true, only_clear keeps statistics rectangles and does not hide the window or notify
        /// statistic_handler.
        /// </summary>
        public bool stay_statistic;
        /// <summary>
        /// False from a double-click on a text note until the focus timer has run at least half an
        /// interval.
        /// </summary>
        public bool is_can_set_focus = true;
        public Label pop_helper = new Label() { Background = Brushes.Red, Height = 100, Width = 12 };

        /// <summary>
        /// Builds the serializable form of every item. The array is sized to the whole list and
        /// filled from the front, so items with no serialized form leave null slots at the end.
        /// Example: 5 items with 2 returning null give 3 filled slots and 2 nulls.
        /// </summary>
        public PropertiesGraphicsBase[] GetListOfGraphicObjects()
        {
            PropertiesGraphicsBase[] structures = new PropertiesGraphicsBase[graphicsList.Count];
            int index = 0;
            foreach (GraphicsBase graph in graphicsList)
            {
                if (graph.CreateSerializedObject() != null)
                    structures[index++] = graph.CreateSerializedObject();
            }
            return structures;
        }

        /// <summary>
        /// Tool types whose mouse-up is still forwarded while the draw-line state is add_drawline;
        /// see DrawingCanvas_MouseUp.
        /// </summary>
        private List<ToolType> list_type = new List<ToolType> {
            ToolType.ParallelLine,
            ToolType.ChannelLine,
            ToolType.WaveRuler
        };
        /// <summary>
        /// Appends on top of every existing item.
        /// </summary>
        public void add_series(BaseSeries _series)
        {
            graphicsList.Add(_series);
        }

        /// <summary>
        /// Told when the statistics rectangle is removed, resized or moved; remove_statistic and
        /// the two notify methods invoke it without a null check, while only_clear checks for null.
        /// </summary>
        public event notify_remove_statistic statistic_handler;
        /// <summary>
        /// Removes the first statistics rectangle found, then returns at once; that early return
        /// also ends the foreach before the changed collection is enumerated again.
        /// </summary>
        public void remove_statistic(bool hidewindow)
        {
            foreach (var item in graphicsList)
            {
                if (item is GriaphicsStatisticRectangle)
                {
                    graphicsList.Remove(item);
                    // Hiding is optional, so a caller can remove the rectangle and keep the window
                    // showing.
                    if (hidewindow && result_statistic_window != null && result_statistic_window.IsVisible)
                        result_statistic_window.Hide();
                    statistic_handler(ToolType.interval_statistics, graphic_behavior.remove);
                    return;
                }
            }
        }
        /// <summary>
        /// Also used by the Closed handler of the statistics window, where hiding a closing window
        /// is harmless.
        /// </summary>
        public void remove_statistic()
        {
            remove_statistic(true);
        }
        /// <summary>
        /// Show on a visible window brings it up to date on screen before subscribers get
        /// size_changed.
        /// </summary>
        public void notify_giaphstatistic_changed()
        {
            if (result_statistic_window != null && result_statistic_window.IsVisible)
                result_statistic_window.Show();
            statistic_handler(ToolType.interval_statistics, graphic_behavior.size_changed);
        }
        public void notify_giaphstatistic_moved()
        {
            if (result_statistic_window != null && result_statistic_window.IsVisible)
                result_statistic_window.Show();
            statistic_handler(ToolType.interval_statistics, graphic_behavior.move);
        }
        /// <summary>
        /// An empty rect removes the selection series; any other rect makes sure the series is in
        /// the list at index 0 and plots the rect.
        /// </summary>
        public void plot_series(Rect rect)
        {
            // Rect.Empty is the only empty rect; a zero-size rect such as new Rect() is not empty
            // and still gets plotted.
            if (rect.IsEmpty)
            {
                if (graphicsList.IndexOf(selected_series) != -1)
                    graphicsList.Remove(selected_series);
                return;
            }
            else if (graphicsList.IndexOf(selected_series) == -1)
            {
                graphicsList.Insert(0, selected_series);
            }
            selected_series.plot(new selected_ractange_data(rect));
        }
        /// <summary>
        /// Switches to the interval statistics tool only long enough to add one rectangle, then
        /// returns to the pointer; the Tool setter clears dashed lines and resets the cursor on
        /// both switches.
        /// </summary>
        public void add_statistic_graphi(Rect rect)
        {
            Tool = ToolType.interval_statistics;
            tools[(int)ToolType.interval_statistics].Add_Griphics(this, new ranctangle_drawing_data(rect));
            //change mouse behavior to pointer.
            Tool = ToolType.Pointer;
        }
        public void Draw(DrawingContext drawingContext)
        {
            Draw(drawingContext, false);
        }
        /// <summary>
        /// When withSelection is false, each item's IsSelected flag is cleared just for its own
        /// Draw call and then restored, so each item is drawn in its unselected state while the
        /// live selection stays intact.
        /// </summary>
        public void Draw(DrawingContext drawingContext, bool withSelection)
        {
            var selected = false;

            foreach (GraphicsBase graphics in graphicsList)
            {
                if (!withSelection)
                {
                    selected = graphics.IsSelected;
                    graphics.IsSelected = false;
                }

                graphics.Draw(drawingContext);

                if (!withSelection)
                {
                    graphics.IsSelected = selected;
                }
            }
        }
        /// <summary>
        /// Removes items from the list in two passes, collecting them first, because a
        /// VisualCollection cannot be changed while it is being enumerated. When IsUserDeleteAll is
        /// true, position lines are kept in both branches.
        /// </summary>
        public void only_clear(bool IsUserDeleteAll)
        {
            // Reset to the empty list.
            List<Visual> s_remove_list = new List<Visual>();
            // With stay_statistic set, statistics rectangles survive and no window or subscriber
            // is touched.
            if (stay_statistic)
            {
                foreach (var item in graphicsList)
                {
                    if (!(item is GriaphicsStatisticRectangle)
                        && !(item is GraphicsPositionLine && IsUserDeleteAll))
                        s_remove_list.Add(item);
                }
                foreach (var item in s_remove_list)
                {
                    graphicsList.Remove(item);
                }
                s_remove_list.Clear();
                return;
            }
            // With stay_statistic clear, everything is removed except position lines when
            // IsUserDeleteAll is true.
            foreach (var item in graphicsList)
            {
                if (item is GraphicsPositionLine && IsUserDeleteAll)
                    continue;
                s_remove_list.Add(item);
                // Each statistics rectangle collected hides its window and tells subscribers.
                if (item is GriaphicsStatisticRectangle)
                {
                    if (result_statistic_window != null && result_statistic_window.IsVisible)
                        result_statistic_window.Hide();
                    if (statistic_handler != null)
                        statistic_handler(ToolType.interval_statistics, graphic_behavior.remove);
                }
            }
            foreach (var item in s_remove_list)
            {
                graphicsList.Remove(item);
            }
            s_remove_list.Clear();
        }

        /// <summary>
        /// Creates a new window each time, owned by the nearest WeldalioWindow ancestor so it stays
        /// with that window. It has no taskbar entry and a fixed size that follows its content.
        /// </summary>
        public void create_statistic_window()
        {
            result_statistic_window = new WeldalioWindow(false, false);
            WeldalioWindow win = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            result_statistic_window.Title = "区间统计";
            result_statistic_window.ShowInTaskbar = false;
            result_statistic_window.Owner = win;
            result_statistic_window.ResizeMode = ResizeMode.NoResize;
            result_statistic_window.WindowStartupLocation = WindowStartupLocation.Manual;
            result_statistic_window.SizeToContent = SizeToContent.WidthAndHeight;
            // Closing the window also removes the statistics rectangle and drops both the content
            // and the field, so the next statistics request needs a new window.
            result_statistic_window.Closed += (sender, e) =>
            {
                this.remove_statistic();
                result_statistic_window.Content = null;
                result_statistic_window = null;
            };
            // Hides the caption bar once the window has loaded.
            result_statistic_window.Loaded += (sender, e) =>
            {
                (sender as WeldalioWindow).CaptionBar.Visibility = Visibility.Collapsed;
            };
        }
        /// <summary>
        /// Unlike the user's delete-all path, passes false, so position lines are removed too.
        /// </summary>
        public void Clear()
        {
            only_clear(false);
            this.UpdateState();
        }
        /// <summary>
        /// Packs red into the low byte, green into the middle and blue into the high byte. Example:
        /// R=1, G=2, B=3 gives (3&lt;&lt;16)|(2&lt;&lt;8)|1 = 197121.
        /// </summary>
        private int color_to_int(Color clr)
        {
            byte bClr = clr.R;
            byte gClr = clr.G;
            return clr.B << 16 | gClr << 8 | bClr;
        }
        /// <summary>
        /// Reverses color_to_int despite its variable names: the low byte goes to the red argument
        /// of FromRgb. Example: 197121 gives low byte 1, middle 2, high 3, so R=1, G=2, B=3. Alpha
        /// is always 255.
        /// </summary>
        private Color int_to_color(int clr)
        {
            int bClr = clr & 0xFF;
            int gClr = (clr >> 8) & 0xFF;
            int rClr = (clr >> 16) & 0xFF;
            return Color.FromRgb((byte)bClr, (byte)gClr, (byte)rClr);
        }
        /// <summary>
        /// Writes one DrawLine element per saved object, with its key points as child elements. Any
        /// exception is swallowed, so a failed save gives the caller no signal.
        /// </summary>
        public void Save(string fileName)
        {
            try
            {
                // Creating XmlDocuments, Root element and assigning it to the XmlDocument.
                XmlDocument xmlDoc = new XmlDocument();
                // The declaration names GB2312, and XmlDocument.Save encodes the file to match it.
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "GB2312", ""));
                XmlElement root = xmlDoc.CreateElement("DrawLineData");
                xmlDoc.AppendChild(root);
                SerializationHelper saved_data = new SerializationHelper(graphicsList);
                // Getting an array of graphics object information(creates from graphics object).
                foreach (PropertiesGraphicsBase properties_graphs in saved_data.Graphics)
                {
                    // Position lines are never written; Load rebuilds them from current holdings
                    // through load_position_line.
                    if (properties_graphs is PropertiesGraphicsPisitionLine)
                        continue;
                    // Creating Elements and appending it in XmlDocument under Drawing_Data.
                    XmlElement childParentNode = xmlDoc.CreateElement("DrawLine");
                    root.AppendChild(childParentNode);
                    // LineType is the first attribute written, which Load relies on: its Width and
                    // Color cases write into the object created by the LineType case.
                    childParentNode.SetAttribute("LineType", properties_graphs.ID.ToString());
                    childParentNode.SetAttribute("LineName", properties_graphs.name);
                    childParentNode.SetAttribute("Width", properties_graphs.lineWidth.ToString());
                    // Colour is stored as the packed integer from color_to_int.
                    childParentNode.SetAttribute("Color", color_to_int(properties_graphs.objectColor).ToString());
                    childParentNode.SetAttribute("Show", "1");
                    if (properties_graphs is PropertiesGraphicsText)
                        childParentNode.SetAttribute("TextContent", (properties_graphs as PropertiesGraphicsText).Text);
                    // Each point stores time, price and open price; the other KeyPoint attributes
                    // are fixed and Load does not read them back.
                    foreach (var item in properties_graphs.list_time_with_price)
                    {
                        XmlElement KeyPoint1_Child = xmlDoc.CreateElement("KeyPoint");
                        childParentNode.AppendChild(KeyPoint1_Child);
                        KeyPoint1_Child.SetAttribute("XData", item.time.ToString());
                        KeyPoint1_Child.SetAttribute("YDataType", "20480");
                        KeyPoint1_Child.SetAttribute("YData", item.price.ToString());
                        KeyPoint1_Child.SetAttribute("Active", "1");
                        KeyPoint1_Child.SetAttribute("OpenPrice", item.open_price.ToString());
                        KeyPoint1_Child.SetAttribute("XTime", "0");
                    }

                    // DWIDColor and DWIDFont are written with fixed values, and Load skips both.
                    XmlElement KeyPointColor_Child3 = xmlDoc.CreateElement("DWIDColor");
                    childParentNode.AppendChild(KeyPointColor_Child3);
                    KeyPointColor_Child3.SetAttribute("Value", "30080");

                    XmlElement KeyPointFont_Child4 = xmlDoc.CreateElement("DWIDFont");
                    childParentNode.AppendChild(KeyPointFont_Child4);
                    KeyPointFont_Child4.SetAttribute("Value", "30209");
                }
                xmlDoc.Save(fileName);
            }

            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Parses the file into property objects first and only then replaces the canvas contents,
        /// so a file that cannot be parsed leaves the current drawings untouched.
        /// </summary>
        public void Load(string fileName)
        {
            try
            {
                // Creating a Serialized object to contain revived array of Graphics object information.
                SerializationHelper drawLine_data = new SerializationHelper();

                // Load XmlDocument and parse it.
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.Load(fileName);
                    XmlNodeList nodeList = xmlDoc.SelectSingleNode("DrawLineData").ChildNodes;
                    // One slot per child node; nodes that are skipped leave null slots, which the
                    // loop that adds graphics passes over.
                    drawLine_data.Graphics = new PropertiesGraphicsBase[nodeList.Count];
                    int count = 0;
                    foreach (XmlNode nodeObj in nodeList)
                    {
                        XmlAttributeCollection xac_ = nodeObj.Attributes;
                        PropertiesGraphicsBase graphics_obj = null;
                        foreach (XmlNode node in xac_)
                        {
                            switch (node.Name)
                            {
                                // An unrecognized ID yields null, and the whole node is skipped
                                // after its attributes are read. A recognized ID is always a key
                                // of dic_id_to_name, so the name lookup cannot miss.
                                case "LineType":
                                    int properties_id = Convert.ToInt32(node.Value);
                                    graphics_obj = create_PropertiesGraphics_object_by_id(properties_id);
                                    if (graphics_obj != null)
                                    {
                                        graphics_obj.ID = properties_id;
                                        graphics_obj.name = dic_id_to_name[properties_id];
                                    }

                                    break;

                                case "Width":
                                    // Parsed as an integer, so a width stored with a fractional
                                    // part throws and the inner catch abandons the load.
                                    graphics_obj.lineWidth = Convert.ToInt32(node.Value);
                                    break;

                                case "Color":
                                    graphics_obj.objectColor = int_to_color(Convert.ToInt32(node.Value));
                                    break;

                                case "TextContent":
                                    if (graphics_obj is PropertiesGraphicsText)
                                        (graphics_obj as PropertiesGraphicsText).Text = node.Value;
                                    break;
                            }
                        }
                        // Nodes with no recognized LineType, including any non-element child, are
                        // dropped here.
                        if (graphics_obj == null)
                            continue;
                        List<struct_time_price> times_with_price = new List<struct_time_price>();
                        foreach (XmlNode node in nodeObj.ChildNodes)
                        {
                            switch (node.Name)
                            {
                                case "KeyPoint":
                                    XmlAttributeCollection xac_t = node.Attributes;
                                    struct_time_price item = new struct_time_price();
                                    foreach (XmlNode nodek_t in xac_t)
                                    {
                                        switch (nodek_t.Name)
                                        {
                                            case "XData":
                                                // XData is read as a 64-bit time, YData and
                                                // OpenPrice as doubles; a point missing an attribute
                                                // keeps the struct default for that field.
                                                item.time = Convert.ToInt64(nodek_t.Value);
                                                break;

                                            case "YData":
                                                item.price = Convert.ToDouble(nodek_t.Value);
                                                break;

                                            case "OpenPrice":
                                                item.open_price = Convert.ToDouble(nodek_t.Value);
                                                break;
                                        }
                                    }
                                    times_with_price.Add(item);
                                    break;

                                case "DWIDColor":
                                    break;

                                case "DWIDFont":
                                    break;
                            }
                        }
                        graphics_obj.list_time_with_price = times_with_price;
                        drawLine_data.Graphics[count++] = graphics_obj;
                    }
                }
                catch (Exception)
                {
                    // Any parse or conversion error ends the load here, before only_clear, so
                    // nothing on the canvas changes.
                    return;
                }
                if (drawLine_data.Graphics == null)
                    return;

                // Remove the old list.
                only_clear(false);

                // Add the graphics object to the canvas.
                foreach (PropertiesGraphicsBase properties_graphs in drawLine_data.Graphics)
                {
                    if (properties_graphs == null)
                        continue;
                    GraphicsBase via_properties_graph = properties_graphs.CreateGraphics();
                    // The loaded points are also stored as the graphic's last known points.
                    via_properties_graph.last_list_time_with_price = properties_graphs.list_time_with_price;
                    graphicsList.Add(via_properties_graph);
                }
                // The position line, RefreshClip and UpdateState run after the stored items are
                // added, so the position line sits on top and is clipped like the rest.
                load_position_line();
                RefreshClip();
                UpdateState();
            }
            // Catch the Exceptions.
            catch (IOException ioex)
            {
                // Failures after parsing, while the canvas is being rebuilt, surface as
                // DrawingCanvasException; other exception types propagate unwrapped.
                throw new DrawingCanvasException(ioex.Message, ioex);
            }
            catch (InvalidOperationException ioex)
            {
                throw new DrawingCanvasException(ioex.Message, ioex);
            }
            catch (ArgumentNullException ioex)
            {
                throw new DrawingCanvasException(ioex.Message, ioex);
            }
        }
        /// <summary>
        /// Adds at most one position line, built from the position stored for the current security
        /// code. It returns early for other markets, when the setting is not "true", or, on the
        /// candle page, when the right status is neither Notlicensable nor Free.
        /// </summary>
        public void load_position_line()
        {
            Market market = drawline_instance.get_instance().get_cur_security().market;
            if (!market.IsOneOfShanghaiShenzhenStockA)
                return;
            string position_state = "";
            // The candle page and the trend page read different settings; only the candle page
            // also checks the right status of its candle group.
            if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                int nHisgroupID = drawline_instance.get_instance()._Widget.candle_group_id;
                candle_info info = candle_instance.get_instance().get_candle_info(nHisgroupID);
                if (info.right_opt.Status != RightStatus.Notlicensable && info.right_opt.Status != RightStatus.Free)
                    return;
                position_state = personal_center.instance.GetValue("function_set/information/show_position_line_candle");
            }
            else
            {
                position_state = personal_center.instance.GetValue("function_set/information/show_position_line_trend");
            }
            if (position_state != "true")
                return;
            KeyValuePair<double, double> dir;
            dir = new KeyValuePair<double, double>(double.NaN, double.NaN);
            // The pair's Key and Value each become one point, with time 0 and open price 0; with
            // no entry for the code nothing is added.
            if (trader_instance.instance.m_dic_position.TryGetValue(drawline_instance.get_instance().get_cur_security().code.ToString(), out dir))
            {
                PropertiesGraphicsPisitionLine pdat = new PropertiesGraphicsPisitionLine();
                pdat.list_time_with_price.Add(new struct_time_price(0, dir.Key, 0));
                pdat.list_time_with_price.Add(new struct_time_price(0, dir.Value, 0));
                graphicsList.Add(pdat.CreateGraphics());
            }
        }
        public void SelectAll()
        {
            HelperFunctions.SelectAll(this);
            UpdateState();
        }
        public void UnselectAll()
        {
            HelperFunctions.UnselectAll(this);
            UpdateState();
        }
        /// <summary>
        /// Deletes the given object unless it is null or a position line; in both of those cases
        /// the current selection is deleted instead. The result is persisted at once through
        /// save_del_draw_line_to_xml.
        /// </summary>
        public Boolean Delete(GraphicsBase graphics = null)
        {
            Boolean result = false;
            if (graphics != null && !(graphics is GraphicsPositionLine))
                result = HelperFunctions.DeleteGraphics(this, graphics);
            else
                result = HelperFunctions.DeleteSelection(this);
            UpdateState();
            drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
            return result;
        }
        /// <summary>
        /// IsUserDeleteAll is passed on to HelperFunctions.DeleteAll, and the remaining objects are
        /// persisted before the flags are recomputed.
        /// </summary>
        public void DeleteAll(bool IsUserDeleteAll)
        {
            HelperFunctions.DeleteAll(this, IsUserDeleteAll);
            drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
            UpdateState();
        }
        public void MoveToFront()
        {
            HelperFunctions.MoveSelectionToFront(this);
            UpdateState();
        }
        public void MoveToBack()
        {
            HelperFunctions.MoveSelectionToBack(this);
            UpdateState();
        }
        public void SetProperties()
        {
            HelperFunctions.ApplyProperties(this);
            UpdateState();
        }
        /// <summary>
        /// Clips each graphic to the canvas's current size, so nothing paints outside it; before
        /// layout, ActualWidth and ActualHeight are 0 and the clip hides everything until this runs
        /// again.
        /// </summary>
        public void RefreshClip()
        {
            for (int i = 0; i < graphicsList.Count; i++)
            {
                if (graphicsList[i] != null && graphicsList[i] is GraphicsBase)
                    (graphicsList[i] as GraphicsBase).Clip = new RectangleGeometry(new Rect(0.0d, 0.0d, this.ActualWidth, this.ActualHeight));
            }
        }
        public void RemoveClip()
        {
            foreach (GraphicsBase graph in graphicsList)
            {
                graph.Clip = null;
            }
        }
        /// <summary>
        /// Only recomputes the Can* flags; the list itself is left as it is. Redo does the same.
        /// </summary>
        public void Undo()
        {
            UpdateState();
        }
        public void Redo()
        {
            UpdateState();
        }
        /// <summary>
        /// Returns null for an index outside 0..Count-1 or for an item that is not a GraphicsBase,
        /// such as the selection series.
        /// </summary>
        internal GraphicsBase this[int index]
        {
            get
            {
                if (index >= 0 && index < Count)
                    return graphicsList[index] as GraphicsBase;
                return null;
            }
        }
        internal int Count
        {
            get { return graphicsList.Count; }
        }
        /// <summary>
        /// Counts selected GraphicsBase items by walking the whole list, so every call costs time
        /// in proportion to the number of items.
        /// </summary>
        internal int SelectionCount
        {
            get
            {
                int count = 0;
                foreach (Visual graphics in graphicsList)
                {
                    if (graphics is GraphicsBase && (graphics as GraphicsBase).IsSelected)
                        ++count;
                }
                return count;
            }
        }
        internal VisualCollection GraphicsList
        {
            get { return graphicsList; }
        }
        /// <summary>
        /// Lazy: items are produced while the caller enumerates, so the list must not change during
        /// that enumeration.
        /// </summary>
        internal IEnumerable<GraphicsBase> Selection
        {
            get
            {
                foreach (Visual selected in graphicsList)
                {
                    if (selected != null && selected is GraphicsBase && (selected as GraphicsBase).IsSelected)
                    {
                        GraphicsBase graph = selected as GraphicsBase;
                        yield return graph;
                    }
                }
            }
        }

        /// <summary>
        /// The text editor box, while it exists, is counted as one extra child after all graphics.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                int count = this.graphicsList.Count;
                if (toolText.TextBox != null)
                    count++;
                return count;
            }
        }
        /// <summary>
        /// Index Count maps to the text editor box when it exists; any other index outside the list
        /// throws. Example: with 4 graphics and an open editor, indexes 0..3 are graphics and 4 is
        /// the box.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= graphicsList.Count)
            {
                if (toolText.TextBox != null && index == graphicsList.Count)
                    return toolText.TextBox;
                else
                    throw new ArgumentOutOfRangeException("index");
            }

            return graphicsList[index];
        }
        /// <summary>
        /// Always returns false. In continue-after-finish mode, a right click leaves drawing mode
        /// instead of reaching the tool.
        /// </summary>
        public Boolean DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (tools[(int)this.Tool] == null) return false;
            if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish == true && e.ChangedButton == MouseButton.Right)
            {
                this.Tool = ToolType.Pointer;
                this.Cursor = HelperFunctions.DefaultCursor;
                this.ReleaseMouseCapture();
                return false;
            }

            this.Focus();
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
            {
                // The second press of a double click is not forwarded to the tool; double clicks
                // reach text editing through DrawingCanvas_text_double_click.
                if (e.ClickCount != 2)
                    this.tools[(int)this.Tool].OnMouseDown(this, e);
                UpdateState();
            }
            return false;
        }
        public void DrawingCanvas_text_double_click(MouseButtonEventArgs e)
        {
            HandleDoubleClick(e);
            UpdateState();
        }
        /// <summary>
        /// Reads the rubber band rectangle, which is present only while it is the last item;
        /// otherwise returns new Rect(), a zero-size rect at the origin that is not Rect.Empty.
        /// </summary>
        public Rect get_pointer_rect()
        {
            if (Count > 0)
            {
                if (this[Count - 1] as GraphicsSelectionRectangle != null)
                {
                    GraphicsSelectionRectangle rect = this[Count - 1] as GraphicsSelectionRectangle;
                    return rect.Rectangle;
                }
            }
            return new Rect();
        }
        /// <summary>
        /// Returns the first selected statistics rectangle, or Rect.Empty when none is selected.
        /// </summary>
        public Rect get_statistic_rect()
        {
            foreach (Visual graphicsBase in graphicsList)
            {
                if (graphicsBase is GriaphicsStatisticRectangle)
                {
                    GriaphicsStatisticRectangle temp = graphicsBase as GriaphicsStatisticRectangle;
                    if (temp.IsSelected)
                        return temp.Ranctange;
                }
            }
            return Rect.Empty;
        }
        public void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (tools[(int)this.Tool] == null) return;
            Point pos = e.GetPosition(this);
            // Moves outside the plot area of the current main chart are ignored, so tools never
            // see points off the plot.
            if (!drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area.Contains(pos)) return;
            this.tools[(int)this.Tool].OnMouseMove(this, e);
            this.UpdateState();
        }
        public void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (tools[(int)this.Tool] == null) return;
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
            {
                // Mouse-up reaches the tool only in the normal draw-line state, or in add_drawline
                // when the current tool is one of list_type.
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.normal ||
                    (is_special_line(this.Tool) && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline
                    )
                    )
                {
                    this.tools[(int)this.Tool].OnMouseUp(this, e);
                    this.UpdateState();
                }
            }
        }
        /// <summary>
        /// Compares the current Tool with list_type, not the argument; the one caller passes
        /// this.Tool, so the two agree.
        /// </summary>
        private bool is_special_line(ToolType tool)
        {
            foreach (ToolType item in list_type)
            {
                if (this.Tool == item)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Focusable is set after load so the Focus calls in MouseDown and HideTextbox can take
        /// keyboard focus.
        /// </summary>
        private void DrawingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focusable = true;
        }
        public void DrawingCanvas_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                CancelCurrentOperation();
                UpdateState();
            }
        }
        /// <summary>
        /// Only the Delete key is handled; its result is the result of Delete(), and every other
        /// key returns false.
        /// </summary>
        public Boolean DrawingCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    return Delete();
            }
            return false;
        }
        /// <summary>
        /// Cancels the shape in progress: the pointer tool drops a trailing rubber band, while any
        /// other tool drops the last item, taken to be the shape being drawn. It then always
        /// returns to the pointer and releases capture.
        /// </summary>
        private void CancelCurrentOperation()
        {
            if (this.Tool == ToolType.Pointer)
            {
                if (graphicsList.Count > 0 &&
                    graphicsList[graphicsList.Count - 1] is GraphicsSelectionRectangle)
                {
                    graphicsList.RemoveAt(graphicsList.Count - 1);
                }
            }
            else if ((int)this.Tool > (int)ToolType.Pointer && (int)this.Tool < 29 &&
                graphicsList.Count > 0)
            {
                graphicsList.RemoveAt(graphicsList.Count - 1);
            }

            this.Tool = ToolType.Pointer;
            this.ReleaseMouseCapture();
            this.Cursor = HelperFunctions.DefaultCursor;
        }
        /// <summary>
        /// Ends text editing. The note is removed if the trimmed text is empty, updated only if an
        /// existing text changed, or filled when the note was new. Non-empty results are persisted,
        /// then the editor box is removed and focus returns to the canvas.
        /// </summary>
        internal void HideTextbox(GraphicsText graphicsText)
        {
            if (toolText.TextBox == null)
                return;

            graphicsText.IsSelected = true;

            if (toolText.TextBox.Text.Trim().Length == 0)
            {
                graphicsList.Remove(graphicsText);
            }
            else
            {
                // A non-empty OldText means an existing note is being edited; it is compared with
                // the trimmed box text, so edits that only add or remove outer whitespace are
                // ignored.
                if (!string.IsNullOrEmpty(toolText.OldText))
                {
                    if (toolText.TextBox.Text.Trim() != toolText.OldText)
                    {
                        graphicsText.Text = toolText.TextBox.Text.Trim();
                        // The note's bounds take the editor box's rendered size, so the shown note
                        // matches what was typed.
                        graphicsText.Right = graphicsText.Left + toolText.TextBox.ActualWidth;
                        graphicsText.Bottom = graphicsText.Top + toolText.TextBox.ActualHeight;
                        graphicsText.UpdateRectangle();
                    }
                }
                else
                {
                    // A new note keeps the editor's line layout through add_text_with_return
                    // rather than the raw Text.
                    graphicsText.Text = add_text_with_return();
                    graphicsText.Right = graphicsText.Left + toolText.TextBox.ActualWidth;
                    graphicsText.Bottom = graphicsText.Top + toolText.TextBox.ActualHeight;
                    graphicsText.UpdateRectangle();
                }
                drawline_instance.get_instance()._Widget.save_del_draw_line_to_xml();
            }
            this.Children.Remove(toolText.TextBox);
            toolText.TextBox = null;
            this.Focus();
        }
        /// <summary>
        /// Joins the editor's lines with CRLF, so each visual line, including a soft-wrapped one,
        /// becomes its own line. Example: "abcdef" wrapped as "abc" and "def" gives
        /// "abc\r\ndef\r\n". LineCount is -1 before layout, in which case Text is returned as is.
        /// </summary>
        private string add_text_with_return()
        {
            string temp_str = string.Empty;

            if (toolText.TextBox.LineCount > 0)
            {
                for (int i = 0; i < toolText.TextBox.LineCount; i++)
                {
                    String single_line = toolText.TextBox.GetLineText(i);
                    single_line += "\r\n";
                    temp_str += single_line;
                }
                return temp_str;
            }
            return toolText.TextBox.Text;
        }
        /// <summary>
        /// Opens the editor on the topmost text note under the mouse, searching from the end of the
        /// list down. It does nothing while an editor is already open and always returns false.
        /// </summary>
        private bool HandleDoubleClick(MouseButtonEventArgs e)
        {
            if (toolText.TextBox != null)
                return false;

            Point mousePoint = e.GetPosition(this);
            for (int i = graphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsText graphicsText = graphicsList[i] as GraphicsText;
                if (graphicsText != null && graphicsText.Contains(mousePoint, false))
                {
                    toolText.CreateTextBox(graphicsText, this);
                    // Restarts the focus timer and clears is_can_set_focus, so focus is held back
                    // for at least half an interval after the editor opens.
                    textbox_focus_timer.Stop();
                    is_can_set_focus = false;
                    textbox_focus_started = DateTime.Now;
                    textbox_focus_timer.Start();
                    e.Handled = true;
                    break;
                }
            }

            return false;
        }
        /// <summary>
        /// Recomputes the command flags. anySelection is true when the list holds any item at all,
        /// selected or not, while someSelection needs at least one selected item.
        /// </summary>
        private void UpdateState()
        {
            bool anySelection = Count > 0;
            bool someSelection = SelectionCount > 0;
            CanSelectAll = anySelection;
            CanUnselectAll = anySelection;
            CanDelete = someSelection;
            CanDeleteAll = anySelection;
            CanMoveToFront = someSelection;
            CanMoveToBack = someSelection;
            CanSetProperties = HelperFunctions.CanApplyProperties(this);
        }
        /// <summary>
        /// Maps a stored type ID to an empty property object of the matching kind; unknown IDs
        /// return null, which makes Load skip the node.
        /// </summary>
        private PropertiesGraphicsBase create_PropertiesGraphics_object_by_id(int type_id)
        {
            switch (type_id)
            {
                case 16:
                    return new PropertiesGraphicsLine();
                case 49:
                    return new PropertiesGraphicsSegLine();
                case 48:
                    return new PropertiesGraphicsHalfLine();
                case 62:
                    return new PropertiesGraphicsArrowLine();
                case 70:
                    return new PropertiesGraphicsEllipse();
                case 20:
                    return new PropertiesGraphicsRectangle();
                case 54:
                    return new PropertiesGraphicsHorizonLine();
                case 55:
                    return new PropertiesGraphicsVerticalLine();
                case 36:
                    return new PropertiesGraphicsParallelLine();
                case 26:
                    return new PropertiesGraphicsPeriodLine();
                case 58:
                    return new PropertiesGraphics3LangLine();
                case 57:
                    return new PropertiesGraphics5LangLine();
                case 56:
                    return new PropertiesGraphics8LangLine();
                case 98:
                    return new PropertiesGraphicsChengYaAnalysis();
                case 99:
                    return new PropertiesGraphicsGoldenAnalysis();
                case 23:
                    return new PropertiesGraphicsFibonacciLine();
                case 82:
                    return new PropertiesGraphicsGannLine();
                case 67:
                    return new PropertiesGraphicsText();
                case 27:
                    return new PropertiesGraphicsFibPeriodLine();
                case 88:
                    return new PropertiesGraphicsAmplitudeRuler();
                case 79:
                    return new PropertiesGraphicsTimeRuler();
                case 89:
                    return new PropertiesGraphicsWaveRuler();
                case 47:
                    return new PropertiesGraphicsChannelLine();
                case 81:
                    return new PropertiesGraphicsSpeedResistance();
            }
            return null;
        }
        /// <summary>
        /// Same steps as the Closed handler in create_statistic_window.
        /// </summary>
        private void lw(object sender, EventArgs e)
        {
            remove_statistic();
            result_statistic_window.Content = null;
            result_statistic_window = null;
        }
        /// <summary>
        /// Signature of statistic_handler: the tool type concerned and what happened to its
        /// graphic.
        /// </summary>
        public delegate void notify_remove_statistic(ToolType too_type, graphic_behavior behave);

        public static readonly DependencyProperty ToolProperty;
        public static readonly DependencyProperty IsDirtyProperty;
        public static readonly DependencyProperty LineWidthProperty;
        public static readonly DependencyProperty ObjectColorProperty;
        public static readonly DependencyProperty TextFontFamilyNameProperty;
        public static readonly DependencyProperty TextFontStyleProperty;
        public static readonly DependencyProperty TextFontWeightProperty;
        public static readonly DependencyProperty TextFontStretchProperty;
        public static readonly DependencyProperty TextFontSizeProperty;
        public static readonly DependencyProperty CanUndoProperty;
        public static readonly DependencyProperty CanRedoProperty;
        public static readonly DependencyProperty CanSelectAllProperty;
        public static readonly DependencyProperty CanUnselectAllProperty;
        public static readonly DependencyProperty CanDeleteProperty;
        public static readonly DependencyProperty CanDeleteAllProperty;
        public static readonly DependencyProperty CanMoveToFrontProperty;
        public static readonly DependencyProperty CanMoveToBackProperty;
        public static readonly DependencyProperty CanSetPropertiesProperty;

        public static readonly RoutedEvent IsDirtyChangedEvent;

        /// <summary>
        /// 500 ms interval; HandleDoubleClick starts it and the Elapsed handler stops it once at
        /// least half an interval has passed since textbox_focus_started.
        /// </summary>
        public System.Timers.Timer textbox_focus_timer = new System.Timers.Timer(500);//定时器 短时间内只能置位一次
        /// <summary>
        /// Time of the latest restart of the focus timer, compared with each tick's signal time.
        /// </summary>
        private DateTime textbox_focus_started;

    }
}
