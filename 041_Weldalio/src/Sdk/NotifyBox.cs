/*
 * Builds the body of a notification dialog as a Border. Its Child is laid out by one of three
 * builders, chosen through the Mode setter. These give an icon with title and message plus two
 * buttons; a message with a text input and one button; or the two-button form with a check box.
 * Constructors only set texts, so the box is empty until Mode is set. Button handlers record
 * NotifyBoxResult and set DialogResult on the hosting window, which MakeNotifyWindow can create.
 * The builders share the label, button and panel fields, so Mode can be set once per instance: a
 * second call would give those elements a second parent, which WPF rejects.
 */
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk
{
    public class NotifyBox : Border
    {
        /// <summary>
        /// Starts as Cancel and keeps that value when the window closes any way other than a
        /// handled button click.
        /// </summary>
        public NotifyBoxResultType NotifyBoxResult
        {
            get;
            set;
        } = NotifyBoxResultType.Cancel;
        public enum NotifyBoxResultType
        {
            OK,
            No,
            Cancel
        }
        public DockPanel MainPanel = new DockPanel();//整个窗体的布局面板
        /// <summary>
        /// Kept apart from Child so UiContent returns the object as given, even when it is not a
        /// UIElement.
        /// </summary>
        object _Content;//显示的对象

        NotifyType _Mode;

        public DockPanel BottomButtonPanel = new DockPanel() { Margin = new Thickness(0, 0, 20, 0) };

        /// <summary>
        /// The parameterless constructor replaces this literal placeholder with the Common.Image
        /// resource; the two-argument constructor leaves it in place.
        /// </summary>
        public Label ImageLabel = new Label()//显示警告图片
        {
            Content = "图片",
            Width = 45,
            Height = 45,
            Margin = new Thickness(0, 0, 10, 0)
        };

        public Label MessageTitle = new Label()
        {
            Width = 220,
            FontSize = 15
        };//显示的标题,

        public TextBlock MessageContent = new TextBlock()
        {
            TextWrapping = TextWrapping.Wrap,
            Width = 220
        };//显示的提示内容

        public OkButton LeftButton = new OkButton()
        {
            Margin = new Thickness(0, 0, 10, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        public Button RightButton = new DialogButton();

        public TextBox InputTextBox = new TextBox() { Width = 270, Height = 80 };

        /// <summary>
        /// Checked by the shared click handlers: when false, a click on that button changes neither
        /// NotifyBoxResult nor the window.
        /// </summary>
        public bool IsNeedLeftResult = true;
        public bool IsNeedRightResult = true;

        public NotifyBox()
        {
            ImageLabel.SetContentKey("Common.Image");
            ImageLabel.SetContentKey("Common.Image");
        }

        /// <summary>
        /// Sets the message and right-button texts from resource keys; Mode must still be set to
        /// build the layout.
        /// </summary>
        public NotifyBox(string messageTextKey, string buttonTextKey)
        {
            this.SetMessageContentKey(messageTextKey);
            this.SetRightButtonContentKey(buttonTextKey);
        }

        public void SetMessageContentKey(string textKey)
        {
            this.MessageContent.SetUIText(textKey);
        }

        public void SetRightButtonContentKey(string textKey)
        {
            this.RightButton.SetUIText(textKey);
        }

        /// <summary>
        /// 显示样式
        /// </summary>
        public NotifyType Mode
        {
            get
            {
                return _Mode;
            }
            // Each of the three handled modes builds its layout at once; any other value is only
            // stored.
            set
            {
                _Mode = value;
                if (value == NotifyType.Normal)
                {
                    InitNormalType();
                }
                else if (value == NotifyType.WithTextBox)
                {
                    InitWithTextBoxType();
                }
                else if (value == NotifyType.BossKey)
                {
                    InitBossKeyContent();
                }
            }
        }

        /// <summary>
        /// 对话框的内容
        /// </summary>
        public object UiContent
        {
            get
            {
                return this._Content;
            }
            set
            {
                // The as-cast gives null for any object that is not a UIElement. Such a value
                // clears Child, while the getter still returns it.
                this._Content = value;
                this.Child = this._Content as UIElement;
            }
        }

        /// <summary>
        /// 普通类型的
        /// </summary>
        private void InitNormalType()
        {
            MessageTitle.SetForegroundKey(BrushKeys.C1);
            var MessageGrid = new Grid()
            {
                Margin = new Thickness(20, 10, 0, 0)
            };
            // Two auto rows and two auto columns: the image spans both rows of the first column,
            // with title above message in the second.
            Helpers.LoopAction(2, () => { MessageGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(2, () => { MessageGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            MessageGrid.AddElement(ImageLabel, 0, 0, 1, 2);
            MessageGrid.AddElement(MessageTitle, 1, 0, 1, 1);
            MessageGrid.AddElement(MessageContent, 1, 1, 1, 1);
            DockPanel.SetDock(LeftButton, Dock.Right);
            DockPanel.SetDock(RightButton, Dock.Right);
            // Both buttons dock right in the order added, so RightButton is at the far right and
            // LeftButton sits to its left. The trailing empty Label fills the rest, because this
            // panel keeps LastChildFill at its default of true.
            BottomButtonPanel.Children.Add(RightButton);
            BottomButtonPanel.Children.Add(LeftButton);
            BottomButtonPanel.Children.Add(new Label());
            DockPanel.SetDock(MessageGrid, Dock.Top);
            DockPanel.SetDock(BottomButtonPanel, Dock.Top);
            MainPanel.Children.Add(MessageGrid);
            MainPanel.Children.Add(BottomButtonPanel);
            LeftButton.Click += on_leftbutton_click;
            RightButton.Click += on_rightbutton_click;
            this.Child = MainPanel;
        }

        /// <summary>
        /// 带输入框的情况
        /// </summary>
        private void InitWithTextBoxType()
        {
            // Child is set before the panel is filled; children added afterwards are laid out just
            // the same.
            this.Child = MainPanel;

            //提示信息
            var MessageGrid = new Grid() { Margin = new Thickness(20, 10, 0, 0) };
            Helpers.LoopAction(2, () => { MessageGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(1, () => { MessageGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            MessageGrid.AddElement(MessageContent, 0, 0, 1, 1);
            MessageGrid.AddElement(InputTextBox, 0, 1, 1, 1);
            // Widened to 270 to line up with InputTextBox.
            MessageContent.Width = 270;
            // Only RightButton is placed, and no click handler is attached in this mode, so this
            // class does not change NotifyBoxResult or DialogResult on its click.
            DockPanel.SetDock(RightButton, Dock.Right);
            BottomButtonPanel.Children.Add(RightButton);
            BottomButtonPanel.Children.Add(new Label());
            DockPanel.SetDock(MessageGrid, Dock.Top);
            DockPanel.SetDock(BottomButtonPanel, Dock.Top);
            MainPanel.Children.Add(MessageGrid);
            MainPanel.Children.Add(BottomButtonPanel);
        }

        /// <summary>
        /// 热键消息提示框
        /// </summary>
        private void InitBossKeyContent()
        {
#pragma warning disable CS0618 // 类型或成员已过时
            CheckBox check = new CheckBox() { VerticalAlignment = VerticalAlignment.Bottom };
#pragma warning restore CS0618 // 类型或成员已过时
            check.SetContentKey("Common.NoMoreTip");
            DockPanel.SetDock(check, Dock.Left);
            LeftButton.Margin = new Thickness(0, 0, 10, 0);
            MessageTitle.SetForegroundKey(BrushKeys.C1);

            //提示信息
            var MessageGrid = new Grid()
            {
                Margin = new Thickness(20, 10, 20, 0)
            };
            Helpers.LoopAction(2, () => { MessageGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(2, () => { MessageGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            MessageGrid.AddElement(ImageLabel, 0, 0, 1, 2);
            MessageGrid.AddElement(MessageTitle, 1, 0, 1, 1);
            MessageGrid.AddElement(MessageContent, 1, 1, 1, 1);
            DockPanel.SetDock(LeftButton, Dock.Right);
            DockPanel.SetDock(RightButton, Dock.Right);
            BottomButtonPanel.Children.Add(RightButton);
            BottomButtonPanel.Children.Add(LeftButton);
            // Added last, the check box fills the space left of the buttons through the default
            // LastChildFill; bottom alignment keeps it level with them.
            BottomButtonPanel.Children.Add(check);
            BottomButtonPanel.Margin = ThickNessHelper.zero;
            RightButton.VerticalAlignment = VerticalAlignment.Bottom;
            LeftButton.VerticalAlignment = VerticalAlignment.Bottom;
            BottomButtonPanel.Margin = new Thickness(25, 0, 10, 10);
            DockPanel.SetDock(MessageGrid, Dock.Top);
            DockPanel.SetDock(BottomButtonPanel, Dock.Top);
            MainPanel.Children.Add(MessageGrid);
            MainPanel.Children.Add(BottomButtonPanel);
            // Takes the place of on_leftbutton_click for this mode. It ignores IsNeedLeftResult
            // and first stores the check box state under the boss-key setting path. IsChecked is a
            // nullable bool, so the stored text is true or false, or empty when it is null.
            LeftButton.Click += (sender, e) =>
            {
#pragma warning disable CS0618 // 类型或成员已过时
                personal_center.instance.SetValue("basic_set/boss/atl_z_hide", check.IsChecked.ToString().ToLower(), true);
#pragma warning restore CS0618 // 类型或成员已过时
                Window win = Window.GetWindow(sender as DependencyObject);
                this.NotifyBoxResult = NotifyBoxResultType.OK;
                // Setting DialogResult closes the hosting dialog window.
                win.DialogResult = true;
            };
            RightButton.Click += on_rightbutton_click;
            this.Child = MainPanel;
        }

        /// <summary>
        /// 左侧按键响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_leftbutton_click(object sender, RoutedEventArgs e)
        {
            if (!IsNeedLeftResult)
                return;
            Window win = Window.GetWindow(sender as DependencyObject);
            this.NotifyBoxResult = NotifyBoxResultType.OK;
            // Marking the event handled stops the click from bubbling further before the window
            // closes.
            e.Handled = true;
            win.DialogResult = true;
        }

        /// <summary>
        /// Set only by the right-button handler, and only when IsNeedRightResult is true; nothing
        /// here resets it.
        /// </summary>
        public bool RightButtonClicked { get; set; }
        private void on_rightbutton_click(object sender, RoutedEventArgs e)
        {
            if (!IsNeedRightResult)
                return;
            RightButtonClicked = true;
            Window win = Window.GetWindow(sender as DependencyObject);
            this.NotifyBoxResult = NotifyBoxResultType.No;
            // ShowDialog then returns false. NotifyBoxResult No tells this apart from closing the
            // window another way, which leaves Cancel.
            win.DialogResult = false;
        }

        /// <summary>
        /// 创建一个提示窗口
        /// </summary>
        /// <param name="Content">显示的控件内容</param>
        /// <param name="width">窗口的宽度</param>
        /// <param name="height">窗口的高度</param>
        /// <param name="lacation">窗口的弹出位置</param>
        /// <param name="owner">窗口的拥有者</param>
        /// <param name="MessageStr">窗口的标题内容</param>
        /// <returns>调整好的窗口</returns>
        public WeldalioWindow MakeNotifyWindow(object Content, double width, double height, WindowStartupLocation lacation, Window owner, string MessageStr)
        {
            WeldalioWindow module_window = new WeldalioWindow(false, false)
            {
                Content = Content,
                Owner = owner,
                Width = width,
                Height = height,
                WindowStartupLocation = lacation,
            };
            // The title is stored on Title at once and written into the caption bar once the
            // window loads; unlike the Level2KickNotifyBox version, the close button stays
            // visible.
            module_window.Title = MessageStr;
            module_window.Focus();
            module_window.HideMaxAndMinBtn();
            module_window.Loaded += (sender, e) =>
            {
                module_window.SetTitleContent(MessageStr);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            return module_window;
        }

        public WeldalioWindow MakeNotifyWindow(object Content, string titleKey, double width, double height, WindowStartupLocation lacation, Window owner)
        {
            // Builds the window with an empty title string, then sets the title text from the
            // resource key.
            WeldalioWindow module_window = MakeNotifyWindow(Content, width, height, lacation, owner, "");
            module_window.SetTitleContentByKey(titleKey);
            return module_window;
        }

        /// <summary>
        /// Same lookup as Level2KickNotifyBox.GetResImage: the path is appended to the
        /// application's base directory.
        /// </summary>
        public Image GetResImage(string path)
        {
            System.Windows.Media.Imaging.BitmapImage bitImg = new System.Windows.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            var img = new Image()
            {
                Source = bitImg
            };
            return img;
        }
    }
}
