using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.UIControl;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// A single instance is created by the static field; the constructor is private. The window is
    /// built once, then moved, shown and hidden, never closed. It stays topmost, stays out of the
    /// taskbar and sizes to its content.
    /// </summary>
    public class AnchorPointValueWindow
    {
        WeldalioWindow _weldalioWindow;
        AnchorPointValueControl _anchorPointValueControl;

        /// <summary>
        /// Gets the width of the actual.
        /// </summary>
        /// <value>The width of the actual.</value>
        public double ActualWidth { get => _weldalioWindow.ActualWidth; }

        /// <summary>
        /// Gets the height of the actual.
        /// </summary>
        /// <value>The height of the actual.</value>
        public double ActualHeight { get => _weldalioWindow.ActualHeight; }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible 
        {
            get => _weldalioWindow.IsVisible;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [keep show].
        /// </summary>
        /// <value><c>true</c> if [keep show]; otherwise, <c>false</c>.</value>
        public bool KeepShow { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorPointValueWindow"/> class.
        /// </summary>
        private AnchorPointValueWindow()
        {
            var weldalioWindow = new WeldalioWindow()
            {
                Title = "",
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.WidthAndHeight,
                Topmost = true
            };
            _weldalioWindow = weldalioWindow;
            _weldalioWindow.ShowInTaskbar = false;
            _weldalioWindow.HideCaptionBar();
            _anchorPointValueControl = new AnchorPointValueControl();
            // The content binds to the shared AnchorPointValueVM, so SetValue and SetContentStyle
            // take effect through that view model.
            _anchorPointValueControl.DataContext = AnchorPointValueVM.GetInstance();
            _weldalioWindow.Content = this._anchorPointValueControl;
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>AnchorPointValueWindow.</returns>
        public static AnchorPointValueWindow GetInstance()
        {
            return _anchorPointValueWindows;
        }

        /// <summary>
        /// Gets the window left top pos.
        /// </summary>
        /// <returns>Point.</returns>
        public Point GetWindowLeftTopPos()
        {
            return new Point(_weldalioWindow.Left, _weldalioWindow.Top);
        }


        /// <summary>
        /// 显示anchorpoint
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void ShowPointValueWindow(double left, double top)
        {
            // Placed 10 units to the right of the given position at the same top, so it sits
            // beside that point.
            _weldalioWindow.Left = left + 10;
            _weldalioWindow.Top = top;
            // Show is called only when hidden; repeat calls just move the window.
            if (!_weldalioWindow.IsVisible)
            {
                _weldalioWindow.Show();
            }
        }

        /// <summary>
        /// Hides the point value window.
        /// </summary>
        public void HidePointValueWindow()
        {
            if (_weldalioWindow.IsVisible)
            {
                _weldalioWindow.Hide();
            }
        }


        /// <summary>
        /// Sets the content style.
        /// </summary>
        /// <param name="orientation">The orientation.</param>
        public void SetContentStyle(Orientation orientation)
        {
            AnchorPointValueVM.GetInstance().Orientation = orientation;
        }


        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="anchorPointValueModels">The anchor point value models.</param>
        public void SetValue(IEnumerable<AnchorPointValueModel> anchorPointValueModels)
        {
            // Always cleared first; passing null leaves the window empty.
            AnchorPointValueVM.GetInstance().ContentCollection.Clear();
            if (anchorPointValueModels != null)
            {
                foreach (var anchorPointValueModel in anchorPointValueModels)
                {
                    // Each model copies the orientation current at this call. A later
                    // SetContentStyle does not change models already in the collection, so set the
                    // style before the values.
                    anchorPointValueModel.Orientation = AnchorPointValueVM.GetInstance().Orientation;
                    AnchorPointValueVM.GetInstance().ContentCollection.Add(anchorPointValueModel);
                }   
            }
        }


        /// <summary>
        /// Sets the opacity.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetOpacity(double value = 1)
        {
            if (_anchorPointValueControl != null)
            {
                // Rebuilds the background from the F2 brush key with the given opacity; the
                // default 1 is fully opaque.
                _anchorPointValueControl.Border.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F2, value);
            }
        }

        /// <summary>
        /// Created on first use of the class. It builds a WPF window, so that first use must happen
        /// on the UI thread.
        /// </summary>
        static AnchorPointValueWindow _anchorPointValueWindows = new AnchorPointValueWindow();
    }
}
