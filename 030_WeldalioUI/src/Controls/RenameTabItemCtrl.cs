/*
 * Provides a dialog body for renaming a tab, and it validates the new name on every keystroke.
 * InitNormalType builds the layout and hooks up the Enter key, the buttons and a TextChanged
 * validator. The validator writes any error into tip, and an empty tip is the only state in which
 * Confirm sets DialogResult to true. The text box is filled with the current header after the
 * handler is attached, so the counter and tip are correct from the start. The caller reads NewName
 * after the window built by MakeNotifyWindow returns a true result.
 */
using Weldalio.Sdk;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace Weldalio.UI.Controls
{
   public class RenameTabItemCtrl :UserControl
    {
        private readonly DockPanel MainPanel;

        private readonly Grid BottomButtonPanel;
        private readonly Label MessageTitle;
        private readonly DockPanel MessageContent;
        private readonly WeldalioPrimaryButton LeftButton;
        private readonly Button RightButton;
        private readonly TextBox InputTextBox;

        private readonly TextBlock tip;
        private readonly TextBlock CharCountTip;
        private readonly WeldalioIcon image;


        /// <summary>
        /// Returns the raw text box contents, which match the validated name only when the dialog
        /// closed with a true result.
        /// </summary>
        public string NewName => InputTextBox.Text;
        public RenameTabItemCtrl(TabItem item)
        {
            this.MainPanel = new DockPanel();
            this.BottomButtonPanel = new Grid() { Margin = new Thickness(0, 0, 0, 0) };
            this.MessageTitle = new Label() { Width=220,FontSize=15};
            this.MessageContent = new DockPanel() { Margin = new Thickness(20, 0, 0, 0) };
            this.LeftButton = new WeldalioPrimaryButton() { Margin = new Thickness(0, 0, 5, 0) };
            this.RightButton = new WeldalioSecondaryButton() { Margin = new Thickness(5, 0, 0, 0) };

            InputTextBox = new TextBox() { Width = 180, Height = 28 };

            tip = new TextBlock() { Width = 150, Height = 28 };
            CharCountTip = new TextBlock { HorizontalAlignment=HorizontalAlignment.Left, Width = 70, Padding = new Thickness(6, 0, 0, 0) };
            image = new WeldalioIcon("DrawingGroup.BlueAsk", "Brush.C2", "Brush.C4");


            // Focusing and selecting on Loaded lets the user overwrite the old name by typing
            // immediately.
            Loaded += (sender, e) =>
            {
                InputTextBox.Focus();
                InputTextBox.SelectAll();
            };

            InitNormalType(item);
        }

        private void InitNormalType(TabItem item)
        {
            image.SizePattern = IconSizePattern.DialogPrompt;
            MessageTitle.SetForegroundKey("Brush.C1");

            var MessageGrid = new Grid() { Margin = new Thickness(20, 10, 0, 0) };
            UIHelpers.LoopAction(2, () => MessageGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }));
            UIHelpers.LoopAction(2, () => MessageGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }));
            image.HorizontalAlignment = HorizontalAlignment.Center;
            MessageGrid.AddElement(image, 0, 0, 1, 2);
            MessageGrid.AddElement(MessageTitle, 1, 0, 1, 1);
            MessageGrid.AddElement(MessageContent, 1, 1, 1, 1);

            var GuideTB = new TextBlock() { Padding = new Thickness(3, 12, 6, 6) };
            GuideTB.SetResourceReference(TextBlock.TextProperty, "RenameTabItemCtrl.TipInputBlockName");
            DockPanel.SetDock(GuideTB, Dock.Top);
            MessageContent.Children.Add(GuideTB);

            DockPanel inputPannel = new DockPanel();
            inputPannel.Children.Add(InputTextBox);
            inputPannel.Children.Add(CharCountTip);
            DockPanel.SetDock(inputPannel, Dock.Top);
            MessageContent.Children.Add(inputPannel);
            

            DockPanel.SetDock(tip, Dock.Top);
            MessageContent.Children.Add(tip);
            tip.HorizontalAlignment = HorizontalAlignment.Left;
            tip.SetForegroundKey("Brush.DataRise");
            // One auto-sized row and two auto-sized columns hold the buttons. They are aligned
            // toward each other so the pair sits centered under the message.
            Grid buttonGrid = new Grid();
            BottomButtonPanel.Children.Add(buttonGrid);
            BottomButtonPanel.HorizontalAlignment = HorizontalAlignment.Center;


            UIHelpers.LoopAction(1, () => buttonGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }));
            UIHelpers.LoopAction(2, () => buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }));

            buttonGrid.AddElement(this.LeftButton, 0, 0, 1, 1);
            buttonGrid.AddElement(this.RightButton, 1, 0, 1, 1);
            this.LeftButton.HorizontalAlignment = HorizontalAlignment.Right;
            this.RightButton.HorizontalAlignment = HorizontalAlignment.Left;

            this.RightButton.SetContentKey("Common.DialogCancel");

            DockPanel.SetDock(MessageGrid, Dock.Top);
            DockPanel.SetDock(BottomButtonPanel, Dock.Top);
            MainPanel.Children.Add(MessageGrid);
            MainPanel.Children.Add(BottomButtonPanel);

            this.LeftButton.Click += on_leftbutton_click;
            this.RightButton.Click += on_rightbutton_click;
            this.Content = MainPanel;

            // Enter runs the confirm path with LeftButton as sender, so the hosting window can
            // still be found. The same validation gate applies.
            this.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    on_leftbutton_click(LeftButton, null);
                }
            };

            InputTextBox.TextChanged += (o, e) =>
            {
                var len = InputTextBox.Text.Length;
                // The counter shows the current UTF-16 length against the limit of 8. For example,
                // a four-character name shows (4/8).
                CharCountTip.Text = $"({len}/8)";

                // A single matching character anywhere fails validation. The class covers the
                // space and a set of ASCII and full-width punctuation.
                string pattern = "[ \\[ \\] \\^ \\-_*×――(^)$%~!＠@＃#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;/'\"{ }（）‘’“”-]";
                // Checks run in a fixed order: special characters, then empty, then longer than 8,
                // then duplicates. Only the first failure is shown, and each failure returns
                // before tip is cleared.
                if (Regex.IsMatch(InputTextBox.Text, pattern))
                {
                        this.tip.Text = "不能包含特殊字符";
                        return;
                }

                if (len <= 0)
                {
                    this.tip.Text = "名称不能为空";
                    return;
                }
                if (len > 8)
                {
                    this.tip.Text = "标签名称过长";
                    return;
                }
                
                // Keeping the unchanged current name is allowed. Any other name is rejected when a
                // sibling tab in the same TabControl already uses it as its header. If the tab's
                // parent is not a TabControl, the duplicate check is skipped.
                if (InputTextBox.Text!=item.Header.ToString())
                {
                    if (item.Parent is TabControl control)
                    {
                        // Every item in the control is cast to TabItem, and the headers are
                        // compared as strings with exact, case-sensitive matching.
                        if (control.Items.Cast<TabItem>().Select(it => it.Header.ToString()).Contains(InputTextBox.Text))
                        {
                            this.tip.Text = "标签名称重复";
                            return;
                        }
                    }

                }
                this.tip.Text = string.Empty;

            };
            // Assigning the current header here raises TextChanged, which fills in the counter and
            // clears or sets tip before the dialog is shown.
            this.InputTextBox.Text = item.Header.ToString();
        }

        /// <summary>
        /// Confirm does nothing while tip holds a validation message, so the dialog stays open
        /// until the name is valid.
        /// </summary>
        void on_leftbutton_click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.tip.Text))
            {
                Window.GetWindow(sender as DependencyObject).DialogResult = true;
            }

        }

        void on_rightbutton_click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(sender as DependencyObject).DialogResult = false;
        }

        /// <summary>
        /// Returns an owned window without showing it. Show it with ShowDialog so the buttons can
        /// set DialogResult, and the title is applied once it loads.
        /// </summary>
        public WeldalioWindow MakeNotifyWindow(object Content, double width, double height, WindowStartupLocation lacation, Window owner, string MessageStr)
        {


            var module_window = new WeldalioWindow()
            {
                Content = Content,
                Owner = owner,
                Width = width,
                Height = height,
                WindowStartupLocation = lacation
            };
            module_window.Focus();
            module_window.HideMaxAndMinBtn();
            module_window.Loaded += (sender, e) =>
            {
                module_window.SetTitleContent(MessageStr);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            return module_window;
        }

        void SelectInputText(object sender, RoutedEventArgs e)
        {


            InputTextBox.Focus();
            InputTextBox.SelectAll();

        }

    }

}
