/*
 * Extends a popup so its native window can be put into or out of the topmost z-order band and can
 * follow its owning window as that window moves or resizes. Opening the popup runs MoveWithWindow,
 * which finds the Window of PlacementTarget and hooks LocationChanged and SizeChanged only while
 * IsPositionUpdate is true. The handler then repositions the popup through Popup's non-public
 * UpdatePosition. UpdateWindow reads the popup's HwndSource and calls SetWindowPos with the
 * topmost or not-topmost band, or with a caller-given z value. Two constructors build a bordered,
 * shadowed body with a small triangular pointer above it.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Interop;
using Weldalio.UI.Theming;
using System.Windows.Media.Effects;
using System.Reflection;
using Weldalio.Sdk.Controls;

namespace Weldalio.Sdk
{
    public class TopMostPopup : Weldalio.Sdk.Controls.WeldalioPopUp
    {
        public bool IsPositionUpdate
        {
            get { return (bool)GetValue(IsPositionUpdateProperty); }
            set { SetValue(IsPositionUpdateProperty, value); }
        }
        /// <summary>
        /// Changing this value reruns MoveWithWindow with the popup itself as sender, so toggling
        /// it while open attaches or detaches the window handlers at once.
        /// </summary>
        public static readonly DependencyProperty IsPositionUpdateProperty =
            DependencyProperty.Register("IsPositionUpdate", typeof(bool), typeof(TopMostPopup),
            new PropertyMetadata(false, new PropertyChangedCallback(IsPositionUpdateChanged)));
        private static void IsPositionUpdateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TopMostPopup).MoveWithWindow(d as TopMostPopup);
        }

        public bool Topmost
        {
            get { return (bool)GetValue(TopmostProperty); }
            set { SetValue(TopmostProperty, value); }
        }
        /// <summary>
        /// Reuses Window.TopmostProperty through AddOwner with a default of false. Any change runs
        /// UpdateWindow, which does nothing until the popup's child has a visual source.
        /// </summary>
        public static DependencyProperty TopmostProperty = Window.TopmostProperty.AddOwner(typeof(TopMostPopup), new FrameworkPropertyMetadata(false, OnTopmostChanged));

        /// <summary>
        /// When false, both UpdateWindow overloads add SWP_NOACTIVATE (16), so reordering the popup
        /// window does not activate it.
        /// </summary>
        public bool IsActiovePop = true;

        // XAML creates the popup through a constructor without parameters.
        public TopMostPopup() : this(true) { }

        /// <summary>
        /// Every constructor subscribes to Opened, since the window hooks and z-order can only be
        /// applied once the popup is shown.
        /// </summary>
        public TopMostPopup(bool needAddToList = true):base(needAddToList)
        {
            this.Opened += TopMostPopup_Opened;
        }

        public TopMostPopup(UIElement uiElement, Color colorBorder, Brush borderBrush,Brush backgroudColor) : base(true)
        {
            this.Opened += TopMostPopup_Opened;
            this.AllowsTransparency = true;
            this.StaysOpen = true;
            this.IsOpen = false;
            this.PopupAnimation = PopupAnimation.Fade;
            this.Placement = PlacementMode.Bottom;
            Grid grid = new Grid();

            // The top margin of 7 leaves room for the 8-unit-tall pointer drawn in the same grid
            // cell: the pointer spans y 0 to 8 and the border starts at y 7, so they overlap by 1
            // and the pointer's base covers the border's top line.
            Border border = new Border() { CornerRadius = new CornerRadius(3), BorderThickness = new Thickness(1), Margin = new Thickness(0, 7, 0, 3), Padding = new Thickness(12, 5, 12, 5) };
            border.BorderBrush = borderBrush;
            border.Background = backgroudColor;
            // A Direction of 270 casts the shadow straight down.
            DropShadowEffect effect = new DropShadowEffect() { Opacity = 0.15, Direction = 270, ShadowDepth = 2, BlurRadius = 6 };
            border.Effect = effect;
            effect.Color = colorBorder;
            border.Child = uiElement;

            PathGeometry pathGeo = new PathGeometry();
            PathFigure myPathFigure = new PathFigure();
            // The figure runs (0,8) to (6,0) to (12,8), an upward triangle 12 wide and 8 tall. It
            // is left open, so the stroke draws only the two slanted sides while the fill still
            // covers the inside and blends the base into the body.
            myPathFigure.StartPoint = new Point(0, 8);
            myPathFigure.Segments.Add(new LineSegment() { Point = new Point(6, 0) });
            myPathFigure.Segments.Add(new LineSegment() { Point = new Point(12, 8) });
            pathGeo.Figures.Add(myPathFigure);

            Path path = new Path();
            path.Fill = backgroudColor;
            path.Stroke = borderBrush;
            path.Data = pathGeo;

            path.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // Left alignment with a left margin of 20 puts the pointer's tip 26 units from the
            // grid's left edge.
            path.Margin = new Thickness(20, 0, 0, 0);

            grid.Children.Add(border);
            grid.Children.Add(path);

            this.Child = grid;
        }

        /// <summary>
        /// 给类扩展一个左右方向属性
        /// </summary>
        /// <param name="uiElement"></param>
        /// <param name="colorBorder"></param>
        /// <param name="borderBrush"></param>
        /// <param name="backgroudColor"></param>
        /// <param name="hornDirectionIsLeft">指向的三角小于尖指向：true-left; false-Right</param>
        public TopMostPopup(UIElement uiElement, Color colorBorder, String borderBrush, String backgroudColor, bool hornDirectionIsLeft=true) : base(true)
        {
            this.Opened += TopMostPopup_Opened;
            this.AllowsTransparency = true;
            this.StaysOpen = true;
            this.IsOpen = false;
            this.PopupAnimation = PopupAnimation.Fade;
            this.Placement = PlacementMode.Bottom;
            Grid grid = new Grid();

            Border border = new Border() { CornerRadius = new CornerRadius(3), BorderThickness = new Thickness(1), Margin = new Thickness(0, 7, 0, 3), Padding = new Thickness(12, 5, 12, 5) };
            // The string arguments are resource keys, not colors: SetResourceReference makes the
            // border and pointer follow the resource when it changes, for example when the theme
            // is switched.
            border.SetResourceReference(Border.BorderBrushProperty, borderBrush);
            border.SetResourceReference(Border.BackgroundProperty, backgroudColor);
            DropShadowEffect effect = new DropShadowEffect() { Opacity = 0.15, Direction = 270, ShadowDepth = 2, BlurRadius = 6 };
            border.Effect = effect;
            effect.Color = colorBorder;
            border.Child = uiElement;

            PathGeometry pathGeo = new PathGeometry();
            PathFigure myPathFigure = new PathFigure();
            myPathFigure.StartPoint = new Point(0, 8);
            myPathFigure.Segments.Add(new LineSegment() { Point = new Point(6, 0) });
            myPathFigure.Segments.Add(new LineSegment() { Point = new Point(12, 8) });
            pathGeo.Figures.Add(myPathFigure);

            Path path = new Path();
            path.SetResourceReference(Path.FillProperty, backgroudColor);
            path.SetResourceReference(Path.StrokeProperty, borderBrush);
            path.Data = pathGeo;
            // False mirrors the layout: the pointer is right-aligned with a right margin of 20, so
            // its tip sits 26 units from the right edge.
            if (hornDirectionIsLeft)
            {
                //默认是左方位
                path.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                path.Margin = new Thickness(20, 0, 0, 0);
            }
            else {
                path.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                path.Margin = new Thickness(0, 0, 20, 0);
            }
            

            grid.Children.Add(border);
            grid.Children.Add(path);

            this.Child = grid;
        }

        void TopMostPopup_Opened(object sender, EventArgs e)
        {
            MoveWithWindow(sender);
            UpdateWindow();
        }

        /// <summary>
        /// Without a PlacementTarget nothing is hooked. The handlers are removed before they are
        /// added again, so repeated opens do not stack duplicate subscriptions and turning
        /// IsPositionUpdate off detaches them.
        /// </summary>
        private void MoveWithWindow(object sender)
        {
            Popup popup = sender as Popup;
            if (popup.PlacementTarget == null)
            {
                return;
            }
            Window window = Window.GetWindow(popup.PlacementTarget);
            if (window != null)
            {
                window.LocationChanged -= PositionChanged;
                window.SizeChanged     -= PositionChanged;
                if (IsPositionUpdate)
                {
                    window.LocationChanged += PositionChanged;
                    window.SizeChanged += PositionChanged;
                }
            }
        }

        private void PositionChanged(object sender, EventArgs e)
        {
            try
            {
                // UpdatePosition is looked up by name on every move or resize and is invoked only
                // while the popup is open. Any exception, including one from a null lookup result,
                // is swallowed and leaves the popup where it was.
                MethodInfo place = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
                if (IsOpen == true)
                {
                    place.Invoke(this, null);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void OnTopmostChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as TopMostPopup).UpdateWindow();
        }

        private void UpdateWindow()
        {
            if (Child == null)
            {
                return;
            }
            // Before the popup is shown its child has no HwndSource, so there is no native window
            // to reorder.
            HwndSource source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source == null)
            {
                return;
            }
            IntPtr handle = source.Handle;
            WinApi.RECT rect = new WinApi.RECT();
            int uFlags = 0;
            if (!IsActiovePop)
            {
                uFlags = 16;//SWP_NOACTIVATE
            }
            if (WinApi.GetWindowRect(handle, ref rect))
            {
                // -1 puts the window in the topmost band and -2 takes it out. The current left/top
                // are kept, and the size comes from Width and Height when both are set.
                if (double.IsNaN(Width) || double.IsNaN(Height))
                {
                    // For example, with Width 200 and Height NaN the flags become 1, or 17 when
                    // IsActiovePop is false, and SetWindowPos ignores the size arguments.
                    uFlags |= 1;//SWP_NOSIZE
                }
                WinApi.SetWindowPos(handle, Topmost ? -1/*最顶层*/ : -2/*非最顶层*/, rect.left, rect.top, (int)Width, (int)Height, uFlags);
            }
        }

        /// <summary>
        /// 按指定的Z序更新当前窗体
        /// </summary>
        public void UpdateWindow(IntPtr _initptr, int z)
        {
            if (Child == null)
            {
                return;
            }
            try
            {
                IntPtr handle = ((HwndSource)PresentationSource.FromVisual(Child)).Handle;
                WinApi.RECT rect = new WinApi.RECT();
                int uFlags = 0;
                if (!IsActiovePop)
                {
                    uFlags = 16;//SWP_NOACTIVATE
                }
                if (WinApi.GetWindowRect(handle, ref rect))
                {
                    if (double.IsNaN(Width) || double.IsNaN(Height))
                    {
                        uFlags |= 1;//SWP_NOSIZE
                    }
                    WinApi.SetWindowPos(handle, z, rect.left, rect.top, (int)Width, (int)Height, uFlags);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }


}
