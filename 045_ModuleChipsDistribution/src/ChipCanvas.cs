/*
 * Hosts a single ChipSeries drawing and holds the price bounds, chip totals and cost results that
 * the series reads and writes while it plots. ChipSeries.plot reads max, min, max_jeton,
 * total_jeton, close and percent_first_open from the public fields. It fills the five cost fields
 * through set_cost, so the fields must be set before new data reaches the series. A click on the
 * instruction icon that the series draws opens a window with a text file shipped beside the
 * assembly. That window has a link that opens an embedded browser window.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.WebIntegration;
using System.IO;
using System.Web;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Module.ChipsDistribution
{
    public class ChipCanvas : Panel
    {
        /// <summary>
        /// The upper and lower axis bounds use the units the series compares against. On the log
        /// axis they are log10 of price. On the zero axis, when percent_first_open is set, they are
        /// the fractional change from it. Otherwise they are plain prices. NaN in either bound
        /// makes plot draw nothing.
        /// </summary>
        public double max = double.NaN;
        /// <summary>
        /// Reference price for the zero axis: a price p maps to (p - value) / value, so 11 against
        /// 10 gives 0.1.
        /// </summary>
        public double percent_first_open = double.NaN;
        public double min = double.NaN;
        /// <summary>
        /// Largest single chip amount; each bar's length is its amount divided by this, times the
        /// canvas width.
        /// </summary>
        public double max_jeton = double.NaN;
        /// <summary>
        /// Sum of all chip amounts; the running total divided by this gives the cumulative share
        /// that set_cost tests.
        /// </summary>
        public double total_jeton = double.NaN;
        public double close = double.NaN;
        /// <summary>
        /// Price where the running share first passes 0.5; the series draws that row with the white
        /// pen and the grid shows it as the average cost.
        /// </summary>
        public double averige_price = double.NaN;
        /// <summary>
        /// Prices where the running share first passes 0.05, 0.95, 0.15 and 0.85; they stay NaN
        /// until set_cost fills them, and they feed the focus ratios below.
        /// </summary>
        public double cost_5_price = double.NaN;
        public double cost_95_price = double.NaN;
        public double cost_15_price = double.NaN;
        public double cost_85_price = double.NaN;
        public ChipSeries _series = new ChipSeries();

        public ChipCanvas()
        {
            // Opens the instruction window only when the click falls inside the icon rectangle
            // that the series stored during its last drawn plot.
            this.MouseDown += (sender, e) =>
                {
                    Point p = e.GetPosition(this);
                    if (_series.doc_rect.Contains(p))
                    {
                        WeldalioWindow instruction_window = new WeldalioWindow(false);
                        instruction_window.EnableEscapeQuit();

                        DockPanel panel = new DockPanel();
                        ScrollViewer scroll = new ScrollViewer();
                        TextBlock tb = new TextBlock() { TextWrapping = TextWrapping.Wrap };

                        // A null or empty path means the text file could not be located, so the
                        // click does nothing and no window appears.
                        var filePath = get_config_path();
                        if (string.IsNullOrEmpty(filePath))
                        {
                            return;
                        }

                        StreamReader SR = File.OpenText(filePath);
                        // Re-encodes the text through UTF-8 and UTF-16 before showing it; the
                        // string shown is the text read from the file.
                        byte[] buff = Encoding.UTF8.GetBytes(SR.ReadToEnd());
                        tb.Text = Encoding.Unicode.GetString(Encoding.Convert(Encoding.UTF8, Encoding.Unicode, buff));
                        SR.Close();

                        panel.Children.Add(tb);
                        DockPanel.SetDock(tb, Dock.Top);

                        TextBlock source = new TextBlock() { Padding = new Thickness(10D) };
                        source.Text = "http://www.chipguide.example/detail/instruction";
                        source.SetForegroundKey("Brush.Macro");
                        source.TextDecorations = TextDecorations.Underline;
                        // Clicking the link opens a separate owned browser window, which navigates
                        // once its control has loaded.
                        source.MouseDown += (sender2, e2) =>
                            {
                                WeldalioWindow web_window = new WeldalioWindow(true);
                                web_window.EnableEscapeQuit();
                                WebControl browser_control = new WebControl(null);
                                web_window.Content = browser_control;
                                browser_control.Loaded += (sender1, e1) =>
                                    {
                                        browser_control.navigate("http://www.chipguide.example/detail/instruction");
                                    };

                                web_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                web_window.Owner = Window.GetWindow(this);
                                web_window.ShowInTaskbar = false;

                                web_window.Focusable = true;

                                // These settings wait for Loaded, which runs after Show at the end
                                // of this handler.
                                web_window.Loaded += (sender3, e3) =>
                                {
                                    System.Windows.Input.FocusManager.SetFocusedElement(web_window, browser_control);
                                    web_window.SetTitleContent("");
                                    web_window.MinimizeButton.Visibility = Visibility.Collapsed;
                                    web_window.BorderThickness = new Thickness(1);
                                    //把窗口标题按最大化按钮事件屏蔽
                                    web_window.CaptionBar.PreviewMouseDoubleClick += (sender4,e4)=>
                                    {
                                        e4.Handled=true;
                                    };
                                };
                                // Hands activation back to the owner when the browser window
                                // closes.
                                web_window.Closed += (sender3, e3) =>
                                {
                                    if (web_window.Owner != null)
                                    {
                                        web_window.Owner.Activate();
                                    }
                                };
                                web_window.Show();
                            };

                        panel.Children.Add(source);
                        DockPanel.SetDock(source, Dock.Top);
                        scroll.Content = panel;

                        instruction_window.Width = 950;
                        instruction_window.Height = 700;
                        instruction_window.Content = scroll;

                        instruction_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        var arg = Window.GetWindow(this) as WeldalioWindow;
                        // Assumes the host window is a WeldalioWindow; the window is owned by the
                        // host's owner when one exists.
                        instruction_window.Owner = arg.Owner != null ? arg.Owner : arg;
                        instruction_window.ShowInTaskbar = false;

                        instruction_window.Loaded += (sender2, e2) =>
                        {
                            instruction_window.SetTitleContent("");
                            instruction_window.MinimizeButton.Visibility = Visibility.Collapsed;
                        };
                        instruction_window.Show();
                    }
                };
            add_series();
        }

        /// <summary>
        /// The ChipSeries is the only visual child; all drawing comes from it rather than from
        /// panel children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index > 1)
                return null;

            return _series;
        }

        /// <summary>
        /// Resets only the cost results, so the next plot recomputes them through set_cost; bounds
        /// and totals keep their values.
        /// </summary>
        public void clear()
        {
            averige_price = double.NaN;
            cost_5_price = double.NaN;
            cost_95_price = double.NaN;
            cost_15_price = double.NaN;
            cost_85_price = double.NaN;
        }

        /// <summary>
        /// Spread of the 5–95% cost range relative to its sum. With cost_5_price 10 and
        /// cost_95_price 12 it is 2 / 22, about 0.0909. It is NaN while either bound is NaN.
        /// </summary>
        public double focust_90_percent
        {
            get
            {
                return (cost_95_price - cost_5_price) / (cost_95_price + cost_5_price);
            }
        }

        public double focust_70_percent
        {
            get
            {
                return (cost_85_price - cost_15_price) / (cost_85_price + cost_15_price);
            }
        }

        /// <summary>
        /// Sets the back-reference the series uses to read bounds and write cost results, then
        /// registers the series as a visual and logical child so it renders.
        /// </summary>
        public void add_series()
        {
            _series.parent_canvas = this;
            this.AddVisualChild(_series);
            this.AddLogicalChild(_series);
        }

        /// <summary>
        /// Looks for document\jeton_tip.txt in the folder of the executing assembly. It returns
        /// null when the assembly path has no backslash and an empty string when the file does not
        /// exist.
        /// </summary>
        private string get_config_path()
        {
            string dir = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int index = dir.LastIndexOf(@"\");
            if (index < 0)
            {
                return null;
            }

            var configfile = System.IO.Path.Combine(dir.Substring(0, index), @"document\jeton_tip.txt");
            if (System.IO.File.Exists(configfile))
            {
                return configfile.ToString();
            }
            return string.Empty;
        }
    }
}
