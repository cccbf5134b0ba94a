/*
 * Builds the content of a small modal message box, with a caption above a row of buttons, laid out
 * in code and placed in a host window by a caller such as MessageShowBox.ShowTip. The constructor
 * stores the caption and then picks a layout from the button type. Three special types build their
 * own button pairs and return early; the rest share the default grid. Each button handler finds
 * its host window with Window.GetWindow and closes it, reporting the choice through DialogResult
 * or through a string written to the window's Tag. The public accept and refuse buttons exist from
 * construction, so callers can restyle them after the layout is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;


namespace Weldalio.CompositeControl
{
    public class MessageBoxControl : UserControl
    {
        /// <summary>
        /// Read by every layout method, so it has to hold the text before init_module runs; the
        /// constructor assigns it first.
        /// </summary>
        public string caption = "";
        /// <summary>
        /// Created per instance before the constructor body runs. Only the yes_or_no and
        /// TipWidthImage layouts put it on screen, and its click closes the host with DialogResult
        /// false.
        /// </summary>
        public DialogButton refuse_button = new DialogButton("Common.DialogCancel") { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Shared by the default and TipWidthImage layouts; the two exit layouts use local buttons
        /// instead. MessageShowBox.ShowTip replaces its content, width, margin and alignment after
        /// construction.
        /// </summary>
        public OkButton accept_button = new OkButton() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };

        /// <summary>
        /// The default type is yes_or_no, so a caption-only call gives the two-button layout.
        /// </summary>
        public MessageBoxControl(string tip , message_box_button_type type = message_box_button_type.yes_or_no)
        {
            this.caption = tip;
            this.init_module(type);
        }

        private void init_module(message_box_button_type type)
        {
            // Each of the three special types builds its whole tree and returns, so none of the
            // shared grid code below runs for them.
            if(type == message_box_button_type.TipWidthImage)
            {
                this.InitWidthImage();
                return;
            }
            else if(type.Equals(message_box_button_type.FuturesExit))
            {
                this.InitFuturesExit();
                return;
            }
            else if (type.Equals(message_box_button_type.SmartTradeExit))
            {
                this.InitSmartTradeExit();
                return;
            }

            // Default layout: an empty top DockPanel and a bottom grid with one column and four
            // rows. Row 0 is star-sized for the caption, followed by 14, 30 and 14 pixel rows, and
            // the 30-pixel row holds the buttons.
            DockPanel main = new DockPanel();
            this.Content = main;
            DockPanel message = new DockPanel();
            main.AddChild(message, Dock.Top);
            Grid button = new Grid();
            main.AddChild(button, Dock.Bottom);
            controls_helper.set_grid_column_row(button, 1, 4);
            button.RowDefinitions[1].Height = new GridLength(14);
            button.RowDefinitions[2].Height = new GridLength(30);
            button.RowDefinitions[3].Height = new GridLength(14);
            Label label = new Label();
            label.SetForegroundKey(BrushKeys.C2);
            
            button.Children.Add(label);            
            Grid.SetRow(label, 0);
            label.Content = caption;
            label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Grid tb2 = new Grid() { VerticalAlignment = VerticalAlignment.Center};
            button.Children.Add(tb2);
            Grid.SetRow(tb2, 2);
            tb2.Children.Add(accept_button);
            accept_button.Focusable = true;
            accept_button.Focus();
            accept_button.Click += on_click_ok;
            // Row 1, column 1 is a defined cell only in the yes_or_no branch. For other types tb2
            // gets no definitions, and WPF clamps the indices into its single cell.
            Grid.SetRow(accept_button, 1);
            Grid.SetColumn(accept_button, 1);
            if (type == message_box_button_type.yes_or_no)
            {
                // Builds five columns and three rows: two 90-pixel button columns with a 10-pixel
                // gap between them, flanked by star columns 0 and 4 that split the spare width and
                // so center the pair; row 1 is fixed at 30.
                controls_helper.set_grid_column_row(tb2, 5, 3);
                tb2.RowDefinitions[1].Height = new GridLength(30);
                tb2.ColumnDefinitions[1].Width = new GridLength(90);
                tb2.ColumnDefinitions[2].Width = new GridLength(10);
                tb2.ColumnDefinitions[3].Width = new GridLength(90);
                tb2.Children.Add(this.refuse_button);
                this.refuse_button.Focusable = true;
                Grid.SetRow(this.refuse_button, 1);
                Grid.SetColumn(this.refuse_button, 3);
            }
            else if (type == message_box_button_type.yes)
            {
                // Shows a single 60-pixel accept button; the refuse button is never added to the
                // tree for this type.
                this.accept_button.HorizontalAlignment = HorizontalAlignment.Center;
                this.accept_button.Width = 60;
            }
            // Hooked for every type that reaches this point, including yes, where the refuse
            // button is not in the tree.
            this.refuse_button.Click += on_click_close;
        }

        /// <summary>
        /// Uses the same caption grid as the default layout, but the button row is a DockPanel with
        /// two local buttons. Their handlers record the choice in the window's Tag instead of
        /// setting DialogResult.
        /// </summary>
        private void InitFuturesExit()
        {
            DockPanel main = new DockPanel();
            this.Content = main;
            DockPanel message = new DockPanel();
            main.AddChild(message, Dock.Top);
            Grid button = new Grid();
            main.AddChild(button, Dock.Bottom);
            controls_helper.set_grid_column_row(button, 1, 4);
            button.RowDefinitions[1].Height = new GridLength(14);
            button.RowDefinitions[2].Height = new GridLength(30);
            button.RowDefinitions[3].Height = new GridLength(14);
            Label label = new Label();
            label.SetForegroundKey(BrushKeys.C2);
            button.Children.Add(label);
            Grid.SetRow(label, 0);
            label.Content = caption;
            label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            DockPanel tb2 = new DockPanel() { LastChildFill = false };
            button.Children.Add(tb2);
            Grid.SetRow(tb2, 2);
            OkButton btnOk = new OkButton("Common.FuturesOrder.ChangeAccount") { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            DialogButton btnCancel = new DialogButton("Common.FuturesOrder.Exit") { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            tb2.Children.Add(btnOk);
            tb2.Children.Add(btnCancel);
            // DockPanel docks in child order, so btnOk, added first, takes the right edge and
            // btnCancel sits to its left. LastChildFill is off, so neither button stretches.
            DockPanel.SetDock(btnCancel, Dock.Right);
            DockPanel.SetDock(btnOk, Dock.Right);
            Grid.SetRow(btnOk, 1);
            Grid.SetColumn(btnOk, 1);
            Grid.SetRow(btnCancel, 1);
            Grid.SetColumn(btnCancel, 3);
            btnOk.Margin = new Thickness(5, 0, 5, 0);
            btnCancel.Margin = new Thickness(5, 0, 12, 0);
            btnOk.Focusable = true;
            btnOk.Focus();
            btnOk.Click += FuturesSimulatedTradeChangeAccount;
            btnCancel.Focusable = true;
            btnCancel.Click += FuturesSimulatedTradeExit;
        }
        /// <summary>
        /// Has the same structure as InitFuturesExit, but the button text is literal rather than a
        /// resource key. The accept button tags the window, and the cancel button closes it without
        /// setting Tag or DialogResult.
        /// </summary>
        private void InitSmartTradeExit()
        {
            DockPanel main = new DockPanel();
            this.Content = main;
            DockPanel message = new DockPanel();
            main.AddChild(message, Dock.Top);
            Grid button = new Grid();
            main.AddChild(button, Dock.Bottom);
            controls_helper.set_grid_column_row(button, 1, 4);
            button.RowDefinitions[1].Height = new GridLength(14);
            button.RowDefinitions[2].Height = new GridLength(30);
            button.RowDefinitions[3].Height = new GridLength(14);
            Label label = new Label();
            label.SetForegroundKey(BrushKeys.C2);
            button.Children.Add(label);
            Grid.SetRow(label, 0);
            label.Content = caption;
            label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            DockPanel tb2 = new DockPanel() { LastChildFill = false };
            button.Children.Add(tb2);
            Grid.SetRow(tb2, 2);
            OkButton btnOk = new OkButton() {Content = "继续关闭", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            DialogButton btnCancel = new DialogButton() {Content = "取消", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            tb2.Children.Add(btnOk);
            tb2.Children.Add(btnCancel);
            DockPanel.SetDock(btnCancel, Dock.Right);
            DockPanel.SetDock(btnOk, Dock.Right);
            Grid.SetRow(btnOk, 1);
            Grid.SetColumn(btnOk, 1);
            Grid.SetRow(btnCancel, 1);
            Grid.SetColumn(btnCancel, 3);
            btnOk.Margin = new Thickness(5, 0, 5, 0);
            btnCancel.Margin = new Thickness(5, 0, 12, 0);
            btnOk.Focusable = true;
            btnOk.Focus();
            btnOk.Click += GononButton_Click;
            btnCancel.Focusable = true;
            btnCancel.Click += CanelButton_Click;
        }
        /// <summary>
        /// Closes without setting Tag or DialogResult, so only a missing Tag tells this choice
        /// apart from GononButton_Click.
        /// </summary>
        void CanelButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(sender as DependencyObject).Close();
        }
        void GononButton_Click(object sender, RoutedEventArgs e)
        {
            // GetWindow walks up from the clicked button to its host window; the Tag string is the
            // only record of the choice left on that window.
            Window wind = Window.GetWindow(sender as DependencyObject);
            wind.Tag = "SmartTradeEnd";
            wind.Close();
        }

        /// <summary>
        /// Each exit handler writes a different Tag before closing, so the host can read the Tag to
        /// see which of the two buttons closed it.
        /// </summary>
        void FuturesSimulatedTradeChangeAccount(object sender, RoutedEventArgs e)
        {
            Window wind = Window.GetWindow(sender as DependencyObject);
            wind.Tag = "FuturesSimulatedTradeChangeAccount";
            wind.Close();
        }
        void FuturesSimulatedTradeExit(object sender, RoutedEventArgs e)
        {
            Window wind = Window.GetWindow(sender as DependencyObject);
            wind.Tag = "FuturesSimulatedTradeExit";
            wind.Close();
        }

        /// <summary>
        /// Layout for TipWidthImage: a wrapped 190-wide text block (left margin 50) and a large
        /// icon (left margin 35) share row 0 of the four-row grid. The button row here is 28 pixels
        /// instead of 30.
        /// </summary>
        void InitWidthImage()
        {
            DockPanel main = new DockPanel();
            this.Content = main;
            DockPanel message = new DockPanel();
            main.AddChild(message, Dock.Top);

            Grid bodyGrid = new Grid();
            main.AddChild(bodyGrid, Dock.Bottom);
            controls_helper.set_grid_column_row(bodyGrid, 1, 4);
            bodyGrid.RowDefinitions[1].Height = new GridLength(14);
            bodyGrid.RowDefinitions[2].Height = new GridLength(28);
            bodyGrid.RowDefinitions[3].Height = new GridLength(14);

            TextBlock textbank = new TextBlock()
            {
                Width = 190,
                TextAlignment = TextAlignment.Left,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(50, 0, 0, 0),
                Text = this.caption,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            bodyGrid.Children.Add(textbank);
            Grid.SetRow(textbank, 0);

            WeldalioIcon typeIcon = new WeldalioIcon("DrawingGroup.About", BrushKeys.Gold7, BrushKeys.Gold7)
            {
                SizePattern = IconSizePattern.Large,
                Margin = new Thickness(35, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            bodyGrid.Children.Add(typeIcon);
            Grid.SetRow(typeIcon, 0);
            typeIcon.HorizontalAlignment = HorizontalAlignment.Left;
            typeIcon.VerticalAlignment = VerticalAlignment.Center;

            DockPanel tb2 = new DockPanel() { LastChildFill = false };
            bodyGrid.Children.Add(tb2);
            Grid.SetRow(tb2, 2);

            // The refuse button is added first, so with both buttons docked right it takes the
            // right edge with its 12-pixel right margin, and accept sits to its left.
            tb2.Children.Add(this.refuse_button);
            tb2.Children.Add(this.accept_button);
            DockPanel.SetDock(this.refuse_button, Dock.Right);
            DockPanel.SetDock(this.accept_button, Dock.Right);
            this.accept_button.Margin = new Thickness(5, 0, 5, 0);
            this.refuse_button.Margin = new Thickness(5, 0, 12, 0);
            this.refuse_button.SetContentKey("Common.DialogCancel");

            this.accept_button.Focusable = true;
            this.accept_button.Focus();
            this.accept_button.Click += on_click_ok;
            this.refuse_button.Focusable = true;
            this.refuse_button.Click += on_click_close;
        }

        /// <summary>
        /// WPF accepts DialogResult only on a window opened with ShowDialog, and that ShowDialog
        /// call then returns false.
        /// </summary>
        void on_click_close(object sender, RoutedEventArgs e)
        {
            var wind = Window.GetWindow(sender as DependencyObject);
            wind.DialogResult = false;
            wind.Close();
        }

        /// <summary>
        /// This is the only place that sets DialogResult true, so it is the only path on which
        /// MessageShowBox.ShowTip returns true.
        /// </summary>
        void on_click_ok(object sender, RoutedEventArgs e)
        {
            var wind = Window.GetWindow(sender as DependencyObject);
            wind.DialogResult = true;
            wind.Close();
        }
    }

    /// <summary>
    /// Uses the default yes_or_no layout; the parameterless form supplies a fixed literal caption.
    /// </summary>
    public class SchemeTipQuestion : MessageBoxControl
    {
        public SchemeTipQuestion(string cap) : base(cap) { }
        public SchemeTipQuestion() : base("是否保存编辑?") { }
    }
    public class SchemeTipImageQuestion : MessageBoxControl
    {
        /// <summary>
        /// Forces the TipWidthImage layout with the given caption.
        /// </summary>
        public SchemeTipImageQuestion(string cap) : base(cap, message_box_button_type.TipWidthImage) { }
    }
}
