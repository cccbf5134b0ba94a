/*
 * Draws a chip-distribution chart by hosting one ChipSeries as its only visual and logical child,
 * and holds the price and chip figures that the series and the summary grid read. Its fields start
 * as NaN and are filled in by the owning widget before the series gets its data; clear() puts the
 * average price and the four cost bounds back to NaN. A click inside the series' doc_rect opens a
 * help window. That window's text is read from a file beside the assembly, and it holds a link
 * that opens an embedded browser window. A click on the series' close area raises CloseBtnClick,
 * but only when the series reports that it needs a close button.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class ChipCanvas : Panel
    {
        /// <summary>
        /// NaN in these fields marks a value that has not been supplied yet. clear() resets only
        /// the average and the four cost bounds, so max, min, close and the chip totals keep their
        /// last values until the widget sets them again.
        /// </summary>
        public double max = double.NaN;

        public double percent_first_open = double.NaN;

        public double min = double.NaN;

        public double max_jeton = double.NaN;

        public double total_jeton = double.NaN;

        public double close = double.NaN;

        public double averige_price = double.NaN;

        public double cost_5_price = double.NaN;

        public double cost_95_price = double.NaN;

        public double cost_15_price = double.NaN;

        public double cost_85_price = double.NaN;

        /// <summary>
        /// The series is created together with the canvas and attached by add_series in the
        /// constructor, so it exists before any click or layout pass reaches it.
        /// </summary>
        public ChipSeries _series = new ChipSeries();

        public ChipCanvas()
        {
            this.MouseDown += delegate(object sender, MouseButtonEventArgs e)
            {
                Point position = e.GetPosition(this);
                // The help area is tested first, so a click inside doc_rect never reaches the
                // close-button check, even where the two rectangles overlap.
                if (_series.doc_rect.Contains(position))
                {
                    // The lookup uses the same string that is later set as the help window's
                    // Title, so clicking again while the help is visible does nothing instead of
                    // opening a second copy.
                    WeldalioWindow existing_window = WindowsControlCenter.Instance.GetWindow("筹码帮助");
                    if (existing_window != null && existing_window.IsVisible)
                    {
                        return;
                    }
                    WeldalioWindow instruction_window = new WeldalioWindow(false, false);
                    instruction_window.EnableEscapeQuit();
                    DockPanel dock_panel = new DockPanel();
                    ScrollViewer scroll_viewer = new ScrollViewer();
                    TextBlock tip_text = new TextBlock
                    {
                        TextWrapping = TextWrapping.Wrap
                    };
                    string config_path = get_config_path();
                    // get_config_path returns null when the assembly path has no backslash and an
                    // empty string when the file does not exist; in either case no help window is
                    // shown.
                    if (string.IsNullOrEmpty(config_path))
                    {
                        return;
                    }
                    // The whole file is read and becomes the text block that sits above the link
                    // in the dock panel.
                    System.IO.StreamReader reader = new System.IO.StreamReader(config_path);
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reader.ReadToEnd());
                    tip_text.Text = System.Text.Encoding.Unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes));
                    reader.Close();
                    dock_panel.Children.Add(tip_text);
                    DockPanel.SetDock(tip_text, Dock.Top);
                    TextBlock link_text = new TextBlock
                    {
                        Padding = new Thickness(10.0)
                    };
                    link_text.Text = "http://help.example/chips/detail";
                    TextBlockExtension.SetForegroundKey(link_text, BrushKeys.DataFieldValue);
                    link_text.TextDecorations = TextDecorations.Underline;
                    link_text.MouseDown += delegate(object sender2, MouseButtonEventArgs e2)
                    {
                        WeldalioWindow web_window = new WeldalioWindow(true, false);
                        web_window.EnableEscapeQuit();
                        // The web window is created with a different first constructor flag from
                        // the help window, and the browser control is passed a null module.
                        WebControl browser_control = new WebControl((ViewableModule)null);
                        web_window.Content = browser_control;
                        // Navigation waits for the control's Loaded event, so the page is only
                        // requested once the browser is part of a shown window.
                        browser_control.Loaded += delegate
                        {
                            browser_control.navigate("http://help.example/chips/detail");
                        };
                        web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        web_window.Owner = Window.GetWindow(this);
                        web_window.ShowInTaskbar = false;
                        web_window.Focusable = true;
                        web_window.Loaded += delegate
                        {
                            FocusManager.SetFocusedElement(web_window, browser_control);
                            web_window.SetTitleContent("");
                            web_window.MinimizeButton.Visibility = Visibility.Collapsed;
                            web_window.BorderThickness = new Thickness(1.0);
                            // Marking the caption-bar double-click as handled stops it from
                            // reaching the window's own double-click handling.
                            web_window.CaptionBar.PreviewMouseDoubleClick += delegate(object sender4, MouseButtonEventArgs e4)
                            {
                                e4.Handled = true;
                            };
                        };
                        // When the browser window closes, activation goes back to its owner, which
                        // is the window hosting this canvas.
                        web_window.Closed += delegate(object sender3, EventArgs e3)
                        {
                            if (web_window.Owner != null)
                            {
                                web_window.Owner.Activate();
                            }
                        };
                        web_window.Show();
                    };
                    dock_panel.Children.Add(link_text);
                    DockPanel.SetDock(link_text, Dock.Top);
                    scroll_viewer.Content = dock_panel;
                    instruction_window.Width = 950.0;
                    instruction_window.Height = 700.0;
                    instruction_window.Content = scroll_viewer;
                    instruction_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    WeldalioWindow parentModule_window = Window.GetWindow(this) as WeldalioWindow;
                    // The owner is the host window's own owner when it has one, so the help window
                    // belongs to the top-level window rather than a floating module window. This
                    // assumes the host window is a WeldalioWindow.
                    instruction_window.Owner = parentModule_window.Owner != null ? parentModule_window.Owner : parentModule_window;
                    instruction_window.ShowInTaskbar = false;
                    instruction_window.Title = "筹码帮助";
                    instruction_window.Loaded += delegate
                    {
                        instruction_window.SetTitleContent("");
                        instruction_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    };
                    instruction_window.Show();
                }
                else if (_series.isNeedClose)
                {
                    // Subscribers are optional, so the event is raised through a null-conditional
                    // call.
                    if (_series.closeRect.Contains(position))
                    {
                        this.CloseBtnClick?.Invoke();
                    }
                }
            };
            add_series();
        }

        /// <summary>
        /// Always one, because the series is the panel's single visual child.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        public event ClosebtnHandle CloseBtnClick;

        /// <summary>
        /// Negative indexes and indexes above 1 yield null; any other index yields the series.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index > 1)
            {
                return null;
            }
            return _series;
        }

        public void clear()
        {
            averige_price = double.NaN;
            cost_5_price = double.NaN;
            cost_95_price = double.NaN;
            cost_15_price = double.NaN;
            cost_85_price = double.NaN;
        }

        /// <summary>
        /// The spread of the 5%–95% cost range relative to its sum. For example, cost_5_price 10
        /// and cost_95_price 12 give (12 − 10) / (12 + 10) ≈ 0.0909, which the grid shows as 9.09%.
        /// A NaN in either bound gives NaN.
        /// </summary>
        public double focust_90_percent
        {
            get
            {
                return (cost_95_price - cost_5_price) / (cost_95_price + cost_5_price);
            }
        }

        /// <summary>
        /// The same ratio for the 15%–85% range. For example, 11 and 12 give 1 / 23 ≈ 0.0435, shown
        /// as 4.35%.
        /// </summary>
        public double focust_70_percent
        {
            get
            {
                return (cost_85_price - cost_15_price) / (cost_85_price + cost_15_price);
            }
        }

        /// <summary>
        /// The back-reference is set before the series is attached. The series is registered as a
        /// visual child so it renders and receives hit tests, and as a logical child so it takes
        /// part in the logical tree.
        /// </summary>
        public void add_series()
        {
            _series.parent_canvas = this;
            this.AddVisualChild(_series);
            this.AddLogicalChild(_series);
        }

        /// <summary>
        /// The path is built from the directory of the executing assembly. For example,
        /// C:\app\Weldalio.dll gives C:\app\document\jeton_tip.txt.
        /// </summary>
        private string get_config_path()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            int separator_index = location.LastIndexOf("\\");
            if (separator_index < 0)
            {
                return null;
            }
            string config_path = System.IO.Path.Combine(location.Substring(0, separator_index), "document\\jeton_tip.txt");
            if (System.IO.File.Exists(config_path))
            {
                return config_path.ToString();
            }
            return string.Empty;
        }

        public delegate void ClosebtnHandle();
    }
}
