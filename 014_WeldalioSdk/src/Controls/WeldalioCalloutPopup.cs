/*
 * Draws a speech-bubble outline behind arbitrary content in a Popup. The bubble Path and the
 * content Grid sit together in one Grid, so the content overlays the outline. Show builds the
 * outline from the size, corner radius and arrow settings, so these must be set before Show. When
 * TipTime is positive, Show also starts a timer that closes the popup after that many seconds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.Controls
{
    //气泡框弹窗
    public class WeldalioCalloutPopup : Popup
    {
        private readonly Grid _popupGrid = new Grid();


        /// <summary>
        /// Any value of 0 or less, including the default −1, turns off auto-close.
        /// </summary>
        public int TipTime { get; set; } = -1;
        public double Radian { get; set; } = 5;
        /// <summary>
        /// ArrowsPlace, ArrowsLength and ArrowsDirection are passed unchanged to PopopHelper when
        /// Show builds the outline.
        /// </summary>
        public double ArrowsPlace { get; set; } = 0.3;
        public double ArrowsLength { get; set; } = 7;
        public Direction ArrowsDirection { get; set; } = Direction.right;
        private readonly Path path = new Path() { Margin = new Thickness(1) };
        DispatcherTimer _tipTimer = new DispatcherTimer();
        public WeldalioCalloutPopup()
        {
            this.StaysOpen = true;
            Grid pathGrid = new Grid();
            path.SnapsToDevicePixels = true;
            path.Fill =new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            path.Stroke= new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DDDDDD"));
            path.Effect = new BlurEffect() { Radius = 0.5, KernelType = KernelType.Gaussian};
            // AllowsTransparency lets the area outside the bubble shape show through, instead of
            // filling the popup's whole rectangle.
            this.AllowsTransparency = true;
            pathGrid.Children.Add(path);
            pathGrid.Children.Add(_popupGrid);
            Child = pathGrid;

            // The tick closes the popup and stops the timer, so each Show gives at most one
            // automatic close.
            _tipTimer.Tick += (sender, e)=>
            {
                this.IsOpen = false;
                _tipTimer.Stop();
            };
        }

        private double _pathHeight;
        public double PathHeight
        {
            get => _pathHeight;
            set
            {
                _pathHeight = value;
                // Setting this also sizes the content grid. The outline geometry is rebuilt only
                // on the next Show.
                this._popupGrid.Height = _pathHeight;
            }
        }
        private double _pathWidth;
        public double PathWidth
        {
            get => _pathWidth;
            set
            {
                _pathWidth = value;
                this._popupGrid.Width = _pathWidth;
            }
        }

        public void SetContent(UIElement content)
        {
            _popupGrid.Children.Add(content);
        }

        public void SetFill(string BrushKey)
        {
            path.Fill = SolidColorBrushes.MakeOpacityBrush(BrushKey, 1);
        }

        public void SetStroke(string BrushKey)
        {
            path.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKey, 1);
        }

        public void Show()
        {
            // The outline is 20 units smaller in each direction than the content area. For
            // example, PathWidth 200 and PathHeight 100 give a 180×80 bubble with corner radius
            // Radian.
            path.Data = GetPathGeometry(PathWidth - 20, PathHeight - 20, Radian);
            IsOpen = true;

            if (TipTime > 0)
            {
                // TimeSpan(0, 0, TipTime) counts whole seconds, so TipTime 3 closes the popup
                // about 3 seconds after Show.
                _tipTimer.Interval = new System.TimeSpan(0, 0, TipTime);
                _tipTimer.Start();
            }
        }

        public void Close()
        {
            IsOpen = false;
        }

        private PathGeometry GetPathGeometry(double width, double height, double r)
        {
            var pathGeometry = PopopHelper.GetPathGeometry(width, height, r, ArrowsLength, ArrowsPlace, ArrowsDirection);
            return pathGeometry;
        }
    }
}
