/*
 * Builds the content of a modal dialog: a centered caption above a row of buttons, whose handlers
 * close the Window that hosts the control. The constructor stores the caption, then init_module
 * picks a layout by button type. The options are an icon variant with right-docked buttons, a
 * futures-exit variant with two fixed buttons, or a general grid with the accept button plus, for
 * yes_or_no, the cancel button. Accept and cancel report through the window's DialogResult, while
 * the futures-exit buttons write a string to the window's Tag. accept_button gets no content here.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 对话框控件
    /// </summary>
    public class MessageBoxControl : UserControl
    {
        /// <summary>
        /// 读写显示的文本
        /// </summary>
        public string caption = "";
        /// <summary>
        /// 拒绝按钮
        /// </summary>
        public WeldalioSecondaryButton refuse_button = new WeldalioSecondaryButton() { ContentKey = "Common.DialogCancel" };
        /// <summary>
        /// 接受按钮
        /// </summary>
        public WeldalioPrimaryButton accept_button = new WeldalioPrimaryButton();
        /// <summary>
        /// 只读显示的文本
        /// </summary>
        public Label text_area = new Label();

        /// <summary>
        /// 构造
        /// </summary>
        public MessageBoxControl(string tip, message_box_button_type type = message_box_button_type.yes_or_no)
        {
            // The caption must be stored before init_module runs, because every layout copies it
            // into a label once. Changing caption afterwards does not update the label.
            this.caption = tip;

            this.init_module(type);
        }

        /// <summary>
        /// 构造
        /// </summary>
        private void init_module(message_box_button_type type)
        {
            // The icon and futures-exit variants build their own content and return early, so the
            // general layout below only runs for the other types.
            if (type == message_box_button_type.TipWidthImage)
            {
                InitWidthImage();
                return;
            }

            if (type.Equals(message_box_button_type.FuturesExit))
            {
                InitFuturesExit();
                return;
            }
            // dock面板 dock
            var dock_panel = new DockPanel();
            this.Content = dock_panel;

            // topbar
            var top_panel = new DockPanel();
            dock_panel.AddChild(top_panel, Dock.Top);

            // main 面板 grid
            var main_panel = new Grid();
            dock_panel.AddChild(main_panel, Dock.Bottom);
            // One column and four rows. Row 0 keeps its star size and holds the caption, rows 1
            // and 3 are 14-pixel gaps, and row 2 is the 30-pixel button row.
            ControlsHelper.set_grid_column_row(main_panel, 1, 4);

            main_panel.RowDefinitions[1].Height = new GridLength(14);
            main_panel.RowDefinitions[2].Height = new GridLength(30);
            main_panel.RowDefinitions[3].Height = new GridLength(14);

            // text_area
            text_area.SetForegroundKey(BrushKeys.C2);
            main_panel.Children.Add(text_area);
            Grid.SetRow(text_area, 0);
            text_area.Content = this.caption;
            text_area.HorizontalAlignment = HorizontalAlignment.Center;
            text_area.VerticalAlignment = VerticalAlignment.Center;
            // footbar 面板 grid
            var foot_panel = new Grid() { VerticalAlignment = VerticalAlignment.Center };

            // button
            main_panel.Children.Add(foot_panel);
            Grid.SetRow(foot_panel, 2);
            foot_panel.Children.Add(accept_button);
            accept_button.Focusable = true;
            // Focusable is set before Focus(), because Focus has no effect on an element that is
            // not focusable.
            accept_button.Focus();
            accept_button.Click += on_click_ok;
            // Row 1 and column 1 match the yes_or_no grid below. For other types foot_panel has no
            // definitions, WPF clamps the indices, and the button sits in the single cell.
            Grid.SetRow(accept_button, 1);
            Grid.SetColumn(accept_button, 1);

            // 判断按钮类型
            if (type == message_box_button_type.yes_or_no)
            {
                // Columns 1 and 3 are 90 pixels wide for accept and cancel, with a 10-pixel gap in
                // column 2. The star-sized columns 0 and 4 split the leftover width, which centers
                // the pair. Row 1 is 30 pixels high.
                ControlsHelper.set_grid_column_row(foot_panel, 5, 3);
                foot_panel.RowDefinitions[1].Height = new GridLength(30);
                foot_panel.ColumnDefinitions[1].Width = new GridLength(90);
                foot_panel.ColumnDefinitions[2].Width = new GridLength(10);
                foot_panel.ColumnDefinitions[3].Width = new GridLength(90);
                foot_panel.Children.Add(refuse_button);
                refuse_button.Focusable = true;
                Grid.SetRow(refuse_button, 1);
                Grid.SetColumn(refuse_button, 3);
            }
            else if (type == message_box_button_type.yes)
            {
                // With one button, accept is centered and narrowed to 60 pixels.
                accept_button.HorizontalAlignment = HorizontalAlignment.Center;
                accept_button.Width = 60;
            }

            refuse_button.Click += on_click_close;
        }

        /// <summary>
        /// Uses the same caption grid as the general layout, but puts a DockPanel in the button row
        /// holding change-account and exit buttons. Their handlers tag and close the window instead
        /// of setting DialogResult.
        /// </summary>
        private void InitFuturesExit()
        {
            // dock面板 dock
            var dock_panel = new DockPanel();
            this.Content = dock_panel;

            // topbar
            var top_panel = new DockPanel();
            dock_panel.AddChild(top_panel, Dock.Top);

            // main 面板 grid
            var main_panel = new Grid();
            dock_panel.AddChild(main_panel, Dock.Bottom);
            ControlsHelper.set_grid_column_row(main_panel, 1, 4);

            main_panel.RowDefinitions[1].Height = new GridLength(14);
            main_panel.RowDefinitions[2].Height = new GridLength(30);
            main_panel.RowDefinitions[3].Height = new GridLength(14);

            // text_area
            Label text_area = new Label();
            // This local label hides the text_area field, so in this variant the field is not part
            // of the layout.
            text_area.SetForegroundKey(BrushKeys.C2);
            main_panel.Children.Add(text_area);
            Grid.SetRow(text_area, 0);
            text_area.Content = this.caption;
            text_area.HorizontalAlignment = HorizontalAlignment.Center;
            text_area.VerticalAlignment = VerticalAlignment.Center;
            // footbar 面板 grid
            var foot_panel = new DockPanel() { LastChildFill = false };

            // button

            main_panel.Children.Add(foot_panel);
            Grid.SetRow(foot_panel, 2);

            var changeAccount = new WeldalioPrimaryButton() { ContentKey = "Common.FuturesOrder.ChangeAccount" };
            var exit = new WeldalioSecondaryButton() { ContentKey = "Common.FuturesOrder.Exit" };
            foot_panel.Children.Add(changeAccount);
            foot_panel.Children.Add(exit);

            // Both buttons dock right, and DockPanel places children in Children order, not in
            // SetDock call order. changeAccount was added first, so it takes the right edge and
            // exit sits to its left.
            DockPanel.SetDock(exit, Dock.Right);
            DockPanel.SetDock(changeAccount, Dock.Right);

            Grid.SetRow(changeAccount, 1);
            Grid.SetColumn(changeAccount, 1);
            Grid.SetRow(exit, 1);
            Grid.SetColumn(exit, 3);

            changeAccount.Margin = new Thickness(5, 0, 5, 0);
            exit.Margin = new Thickness(5, 0, 12, 0);

            changeAccount.Focusable = true;
            changeAccount.Focus();
            changeAccount.Click += FuturesSimulatedTradeChangeAccount;

            exit.Focusable = true;
            exit.Click += FuturesSimulatedTradeExit;
        }

        private void FuturesSimulatedTradeChangeAccount(object sender, RoutedEventArgs e)
        {
            // The control must be hosted in a Window. The choice is written to Tag so it can be
            // read after the window closes; DialogResult stays unset.
            Window win = Window.GetWindow(sender as DependencyObject);
            win.Tag = "FuturesSimulatedTradeChangeAccount";
            win.Close();
        }

        private void FuturesSimulatedTradeExit(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(sender as DependencyObject);
            win.Tag = "FuturesSimulatedTradeExit";
            win.Close();
        }

        /// <summary>
        /// In this variant the caption label is fixed at 170 pixels and centered. The icon is
        /// left-aligned 35 pixels in, and the buttons dock right in a 28-pixel row.
        /// </summary>
        private void InitWidthImage()
        {
            // dock面板 dock
            var dock_panel = new DockPanel();
            //退出时的对话框
            this.Content = dock_panel;

            // topbar
            var top_panel = new DockPanel();
            dock_panel.AddChild(top_panel, Dock.Top);

            // main 面板 grid
            var main_panel = new Grid();
            dock_panel.AddChild(main_panel, Dock.Bottom);
            ControlsHelper.set_grid_column_row(main_panel, 1, 4);

            main_panel.RowDefinitions[1].Height = new GridLength(14);
            main_panel.RowDefinitions[2].Height = new GridLength(28);
            main_panel.RowDefinitions[3].Height = new GridLength(14);

            // text_area
            var text_area = new Label() { Width = 170 };
            main_panel.Children.Add(text_area);
            Grid.SetRow(text_area, 0);
            text_area.Content = caption;
            text_area.HorizontalAlignment = HorizontalAlignment.Center;
            text_area.VerticalAlignment = VerticalAlignment.Center;

            var weldalioIcon = new WeldalioIcon("DrawingGroup.About",
                IndexedPalette.IndexToBrushKey(4), IndexedPalette.IndexToBrushKey(4))
            {
                SizePattern = IconSizePattern.Bigger,
                Margin = new Thickness(35, 0, 0, 0)
            };
            // No Grid.SetRow is called, so the icon stays in row 0 and shares the caption's cell.
            main_panel.Children.Add(weldalioIcon);
            weldalioIcon.HorizontalAlignment = HorizontalAlignment.Left;
            weldalioIcon.VerticalAlignment = VerticalAlignment.Center;

            // footbar 面板 grid
            var foot_panel = new DockPanel() { LastChildFill = false };

            // button
            main_panel.Children.Add(foot_panel);
            Grid.SetRow(foot_panel, 2);
            foot_panel.Children.Add(refuse_button);
            // refuse_button is added first, so it takes the right edge and accept_button docks to
            // its left. The 12-pixel right margin on refuse keeps the pair off the edge of the
            // dialog.
            foot_panel.Children.Add(accept_button);

            DockPanel.SetDock(refuse_button, Dock.Right);
            DockPanel.SetDock(accept_button, Dock.Right);

            accept_button.Margin = new Thickness(5, 0, 5, 0);
            refuse_button.Margin = new Thickness(5, 0, 12, 0);


            accept_button.Focusable = true;
            accept_button.Focus();
            accept_button.Click += on_click_ok;

            refuse_button.Focusable = true;
            refuse_button.Click += on_click_close;
        }

        private void on_click_close(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(sender as DependencyObject);
            // WPF allows DialogResult to be set only on a window opened with ShowDialog, so the
            // control must sit inside such a window. A value of false reports the dialog as
            // cancelled.
            win.DialogResult = false;
            win.Close();
        }
        private void on_click_ok(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(sender as DependencyObject);
            // Same as on_click_close, but reports true.
            win.DialogResult = true;
            win.Close();
        }
    }
}
