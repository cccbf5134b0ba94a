/*
 * Keeps one window instance reusable by hiding it instead of closing it: Escape, the close button
 * and a close request all hide it. Each move stores the window's offset from the working area of
 * the screen that holds its top-left corner. Each time the window becomes visible, that offset is
 * reapplied to the working area of the screen under the mouse, provided the offset falls inside
 * that area.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Weldalio.Util;

namespace Weldalio.DrawLineTool.MVVM
{
    /// <summary>
    /// PlanManagerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlanManagerWindow : Window
    {
        /// <summary>
        /// Offset from the working-area origin; the starting (-1, -1) fails the bounds check on
        /// first show, so the window keeps its default position then.
        /// </summary>
        private Point _planManagerWindowPosition = new Point(-1, -1);

        public PlanManagerWindow()
        {
            InitializeComponent();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, which is why the second check is
            // here.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Owner is cleared only on this path; Escape and Closing hide the window without
            // touching it.
            this.Owner = null;
            this.Hide();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Hide();
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                var screenRect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
                // An offset of exactly 0, or one past the target screen's width or height, is not
                // restored.
                if (_planManagerWindowPosition.X > 0 &&
                    _planManagerWindowPosition.X < screenRect.Width &&
                    _planManagerWindowPosition.Y > 0 &&
                    _planManagerWindowPosition.Y < screenRect.Height)
                {
                    this.Left = screenRect.Left + _planManagerWindowPosition.X;
                    this.Top = screenRect.Top + _planManagerWindowPosition.Y;
                }
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            var screenRect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)Left, (int)Top));
            _planManagerWindowPosition = new Point(Left - screenRect.Left, Top - screenRect.Top);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the instance alive for the next Show.
            e.Cancel = true;
            Hide();
        }

        private void WeldalioIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SearchSecurityTb.Text = string.Empty;
        }
    }
}
