using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.UI.StandardWindows
{
    /// <summary>
    /// A window around the caller's own setting panel with a bar of buttons under it (see
    /// BottomBarType). A button with handlers on its event leaves closing to them; without handlers
    /// the left and right buttons close the window. The recover button never closes it.
    /// </summary>
    public class BusinessWindow : WeldalioWindow
    {
        /// <summary>
        /// A window whose content the caller puts into DiyContentControl.
        /// </summary>
        public BusinessWindow() : this(null)
        {
        }

        public BusinessWindow(FrameworkElement content, BottomBarType bottomBarType = BottomBarType.OkCancel)
        {
            DiyContentControl.Content = content;
            BottomBarType = bottomBarType;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            HideMaxAndMinBtn();
            IsSizeToContentEnable = true;

            bool confirmFirst = bottomBarType == BottomBarType.ConfirmCancel || bottomBarType == BottomBarType.RecoverAndCancelAndConfirm;
            LeftButtonText = confirmFirst ? "确认" : "确定";
            RightButtonText = "取消";
            BtnRecover.Content = "恢复默认";
            BtnRecover.Visibility = bottomBarType == BottomBarType.RecoverOkCancel || bottomBarType == BottomBarType.RecoverAndCancelAndConfirm
                ? Visibility.Visible : Visibility.Collapsed;

            BtnLeft.Click += (sender, e) => Press(StandardDialogResult.Left, OnLeftButtonClick);
            BtnRight.Click += (sender, e) => Press(StandardDialogResult.Right, OnRightButtonClick);
            BtnRecover.Click += (sender, e) => OnRecoverButtonClick?.Invoke();
            CloseButton.PreviewMouseLeftButtonDown += (sender, e) => OnIconCloseMouseDown?.Invoke();
            Closing += BusinessWindow_Closing;

            var bar = new DockPanel { LastChildFill = false, Margin = new Thickness(12, 8, 12, 12) };
            DockPanel.SetDock(BtnRecover, Dock.Left);
            DockPanel.SetDock(BtnRight, Dock.Right);
            DockPanel.SetDock(BtnLeft, Dock.Right);
            bar.Children.Add(BtnRecover);
            bar.Children.Add(BtnRight);
            bar.Children.Add(BtnLeft);
            var body = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(bar, Dock.Bottom);
            body.Children.Add(bar);
            body.Children.Add(DiyContentControl);
            Content = body;
        }

        public BottomBarType BottomBarType { get; }

        /// <summary>
        /// The area above the button bar that holds the window's own panel.
        /// </summary>
        public ContentControl DiyContentControl { get; } = new ContentControl();

        public new StandardDialogResult DialogResult { get; set; }

        public event Action OnLeftButtonClick;

        public event Action OnRightButtonClick;

        public event Action OnRecoverButtonClick;

        public event Action OnIconCloseMouseDown;

        public Button BtnLeft { get; } = new Button { MinWidth = 72, Margin = new Thickness(8, 0, 0, 0), IsDefault = true };

        public Button BtnRight { get; } = new Button { MinWidth = 72, Margin = new Thickness(8, 0, 0, 0) };

        public Button BtnRecover { get; } = new Button { MinWidth = 72 };

        public string LeftButtonText
        {
            get => BtnLeft.Content as string;
            set => BtnLeft.Content = value;
        }

        public string RightButtonText
        {
            get => BtnRight.Content as string;
            set => BtnRight.Content = value;
        }

        /// <summary>
        /// Raised when the user closes the window (icon, Alt+F4), before it closes: a handler may set
        /// DialogResult, or IsCancelOnClosing to keep the window open.
        /// </summary>
        public new event Action OnClosing;

        /// <summary>
        /// Set by an OnClosing handler: this closing is called off and the window stays open.
        /// </summary>
        public bool IsCancelOnClosing { get; set; }

        /// <summary>
        /// Closing hides the window instead, so it can be shown again.
        /// </summary>
        public bool IsHiddenOnClosing { get; set; }

        /// <summary>
        /// The window takes the size of its content; off keeps the size the caller gives.
        /// </summary>
        public bool IsSizeToContentEnable
        {
            get => SizeToContent == SizeToContent.WidthAndHeight;
            set => SizeToContent = value ? SizeToContent.WidthAndHeight : SizeToContent.Manual;
        }

        /// <summary>
        /// The window's width as one of the PopWindowWidthKeys sizes (with IsSizeToContentEnable off).
        /// </summary>
        public double WindowWidthKey
        {
            get => Width;
            set => Width = value;
        }

        public new StandardDialogResult ShowDialog()
        {
            base.ShowDialog();
            return DialogResult;
        }

        private bool pressing;

        private void BusinessWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!pressing)
            {
                OnClosing?.Invoke();
                if (IsCancelOnClosing)
                {
                    IsCancelOnClosing = false;
                    e.Cancel = true;
                    return;
                }
            }
            if (IsHiddenOnClosing && !e.Cancel)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void Press(StandardDialogResult result, Action handlers)
        {
            DialogResult = result;
            if (handlers != null)
            {
                handlers();
                return;
            }
            pressing = true;
            try
            {
                Close();
            }
            finally
            {
                pressing = false;
            }
        }
    }
}
