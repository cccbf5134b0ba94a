/*
 * Builds a confirmation panel that asks whether to delete a given tab and reports the answer
 * through the hosting window's DialogResult. The constructor lays out an icon, a wrapped message
 * that embeds the tab header, and a Delete/Cancel button row. It wires the two click handlers.
 * MakeNotifyWindow wraps content in an owned window with the maximize and minimize buttons hidden.
 * The caller must show that window modally so that setting DialogResult is allowed and closes it.
 */
using System.Windows;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// IsNeedLeftResult and IsNeedRightResult let a caller stop either button from setting
    /// DialogResult. RightButtonClicked records an explicit Cancel.
    /// </summary>
    public class DeleteTabItemNotifyBox : UserControl
    {
        public DockPanel MainPanel;

        public DockPanel BottomButtonPanel;
        public Label ImageLabel;
        public Label MessageTitle;
        public TextBlock MessageContent;
        public WeldalioPrimaryButton LeftButton;
        public Button RightButton;
        public TextBox InputTextBox;

        public bool IsNeedLeftResult = true;
        public bool IsNeedRightResult = true;

        public DeleteTabItemNotifyBox(TabItem tabItem)
        {
            this.MainPanel = new DockPanel();
            this.BottomButtonPanel = new DockPanel() { Margin = new Thickness(0, 0, 20, 0),VerticalAlignment = VerticalAlignment.Center };
            ImageLabel = new Label { Content = "图片", Width = 45, Height = 45, Margin = new Thickness(0, 0, 10, 0) };
            this.MessageTitle = new Label() { Width = 220, FontSize = 15 };
            MessageContent = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 220 };
            this.LeftButton = new WeldalioPrimaryButton() { Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
            this.RightButton = new WeldalioSecondaryButton {  };

            InputTextBox = new TextBox() { Width = 270, Height = 80 };

            #region Normal

            {
                this.ImageLabel.SetContentKey("Common.Image");
                this.ImageLabel.SetContentKey("Common.Image");
                this.MessageTitle.SetForegroundKey("Brush.C1");

                // Both rows and both columns are auto-sized, so the grid takes the size of the
                // icon and the 220-wide text. The icon spans two cells beside the title and the
                // message.
                var MessageGrid = new Grid() { Margin = new Thickness(20, 10, 0, 0) };
                UIHelpers.LoopAction(2, () => MessageGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }));
                UIHelpers.LoopAction(2, () => MessageGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }));

                MessageGrid.AddElement(ImageLabel, 0, 0, 1, 2);
                MessageGrid.AddElement(MessageTitle, 1, 0, 1, 1);
                MessageGrid.AddElement(MessageContent, 1, 1, 1, 1);
                // Both buttons dock right and are added Right first. The Cancel button therefore
                // sits at the far right with Delete to its left.
                DockPanel.SetDock(this.LeftButton, Dock.Right);
                DockPanel.SetDock(this.RightButton, Dock.Right);
                BottomButtonPanel.Children.Add(this.RightButton);
                BottomButtonPanel.Children.Add(this.LeftButton);
               
                    // As the last child, this empty label takes the remaining width, which keeps
                    // both buttons pushed to the right edge.
                    BottomButtonPanel.Children.Add(new Label() );
                

                DockPanel.SetDock(MessageGrid, Dock.Top);
                DockPanel.SetDock(BottomButtonPanel, Dock.Top);
                MainPanel.Children.Add(MessageGrid);
            }
            #endregion

            // BottomButtonPanel is added last to MainPanel, so it fills the space left below the
            // message grid.
            MainPanel.Children.Add(BottomButtonPanel);

            this.LeftButton.Click += on_leftbutton_click;
            this.RightButton.Click += on_rightbutton_click;
            MessageContent.Padding = new Thickness(0);
            // The message is assembled from three inlines: the localized prefix, the tab header,
            // and a closing quote. The header goes in its own TextBlock capped at 130 wide, so a
            // long name cannot widen the dialog. A null Header throws here.
            MessageContent.Inlines.Add(Languages.GetCurrentLanguageText("是否删除标签页\"",true));
            MessageContent.Inlines.Add(new TextBlock() { Text = tabItem.Header.ToString(), MaxWidth = 130 });
            MessageContent.Inlines.Add("\"");
            MessageContent.TextWrapping = TextWrapping.Wrap;
            // The title label stays collapsed, so the icon and the message content are the only
            // visible parts of the grid.
            MessageTitle.Visibility = Visibility.Collapsed;

            this.LeftButton.SetContentKey("Common.DialogDelete");
            this.RightButton.SetContentKey("Common.DialogCancel");
            
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.About")
            {
                SizePattern = IconSizePattern.DialogPrompt,
            };
            ImageLabel.Content = icon;
        
           ImageLabel.Visibility = Visibility.Visible;
           ImageLabel.VerticalContentAlignment=VerticalAlignment.Center;
            ImageLabel.HorizontalContentAlignment=HorizontalAlignment.Left;

            this.Content = MainPanel;
        }

        /// <summary>
        /// The window is found from the clicked button. Setting DialogResult to true ends a window
        /// shown with ShowDialog, and ShowDialog then returns true.
        /// </summary>
        void on_leftbutton_click(object sender, RoutedEventArgs e)
        {
            if (!IsNeedLeftResult)
            {
                return;
            }
            Window.GetWindow(sender as DependencyObject).DialogResult = true;
        }
        public bool RightButtonClicked { get; set; }
        /// <summary>
        /// Closing the window any other way also gives a false result. RightButtonClicked is what
        /// tells an explicit Cancel apart from that case.
        /// </summary>
        void on_rightbutton_click(object sender, RoutedEventArgs e)
        {
            if (!IsNeedRightResult)
            {
                return;
            }
            RightButtonClicked = true;
            Window.GetWindow(sender as DependencyObject).DialogResult = false;
        }

        /// <summary>
        /// The window is returned without being shown. The title text and its margin are applied
        /// only when Loaded fires, so they take effect once the window is displayed.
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


    }
}
