/*
 * Shows a single borderless, topmost pop-up that displays a time and a price next to a screen
 * position. A static initializer builds the one instance, and the private constructor keeps
 * callers on `GetInstance`. A caller fills the text with `SetValue`, then positions and reveals
 * the pop-up with `ShowPointValueWindow`. `HidePointValueWindow` dismisses it, and the next show
 * reuses the same window.
 */
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class AnchorPointValueWindow
    {
        private readonly WeldalioWindow _weldalioWindow;
        private AnchorPointValueControl _anchorPointValueControl;
        /// <summary>
        /// Created eagerly when the class is first used, so every `GetInstance` call returns this
        /// same object and its one underlying window.
        /// </summary>
        static AnchorPointValueWindow _anchorPointValueWindows = new AnchorPointValueWindow();

        public double ActualWidth
        {
            get { return _weldalioWindow.ActualWidth; }
        }

        public double ActualHeight
        {
            get { return _weldalioWindow.ActualHeight; }
        }

        public bool IsVisible
        {
            get { return _weldalioWindow.IsVisible; }
        }

        private AnchorPointValueWindow()
        {
            // `SizeToContent` lets the window grow or shrink to fit whatever text `SetValue` puts
            // in the control. In WPF, `AllowsTransparency` requires `WindowStyle.None`.
            _weldalioWindow = new WeldalioWindow(false,false)
                {
                    Title = "",
                    AllowsTransparency = true,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStyle = WindowStyle.None,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Topmost = true
                };
            _weldalioWindow.SetShowInTaskbar(false);
            _weldalioWindow.HideCaptionBar();
            _anchorPointValueControl = new AnchorPointValueControl();
            _weldalioWindow.Content = _anchorPointValueControl;
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);
        }

        public static AnchorPointValueWindow GetInstance()
        {
            return _anchorPointValueWindows;
        }

        public void SetValue(string time, string price)
        {
            _anchorPointValueControl.TimeValueTBK.Text = time;
            _anchorPointValueControl.PriceValueTBK.Text = price;
        }

        public void ShowPointValueWindow(double left, double top)
        {
            // The 10-unit offset keeps the pop-up just right of the point. For example, left 200
            // places it at 210.
            _weldalioWindow.Left = left + 10;
            _weldalioWindow.Top = top;
            // Calling this again while the window is visible only moves it, so it can follow the
            // pointer without being re-shown.
            if (!_weldalioWindow.IsVisible)
            {
                _weldalioWindow.Show();
            }
        }

        public void HidePointValueWindow()
        { 
            if (_weldalioWindow!=null && _weldalioWindow.IsVisible)
            {
                _weldalioWindow.Hide();
            }
        }
    }
}
