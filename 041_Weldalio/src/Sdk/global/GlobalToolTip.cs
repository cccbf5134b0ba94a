/*
 * Shows a content control as a tip inside a parent Grid, placed beside a target element through
 * its Margin. Making IsOpen true shows it, positions it and raises Opened; making it false
 * collapses it and resets both offsets. It closes itself when its PlacementTarget is hidden and
 * repositions whenever its own size changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.global
{
    [DefaultEvent("Opened")]
    public class GlobalToolTip : ContentControl
    {
        /// <summary>
        /// Only Left, Bottom and Right are handled in UpdatePosition. Changing this does not move a
        /// tip that is already open.
        /// </summary>
        public PlacementMode Placement { get; set; } = PlacementMode.Left;

        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(GlobalToolTip), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnPlacementTargetChanged)));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(GlobalToolTip), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsOpened)));

        public GlobalToolTip()
        {
            // Top-left alignment makes Margin.Left and Margin.Top act as offsets from the parent
            // Grid's corner, which UpdatePosition relies on.
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            // Reruns placement once layout gives the control a size, since UpdatePosition does
            // nothing while the content's ActualWidth is still zero.
            SizeChanged += OnHandleSizeChanged;
        }

        /// <summary>
        /// These are plain properties with no change callback, so a new value takes effect only at
        /// the next UpdatePosition. Left placement ignores HorizontalOffset.
        /// </summary>
        public double VerticalOffset { get; set; }

        public double HorizontalOffset { get; set; }

        private static void OnPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolTip = d as GlobalToolTip;

            // Moves the visibility subscription from the old target to the new one, so only the
            // current target can close the tip.
            if (e.OldValue is UIElement old)
            {
                old.IsVisibleChanged -= toolTip.OnHandleVisibleChanged;
            }

            if (e.NewValue is UIElement @new)
            {
                @new.IsVisibleChanged += toolTip.OnHandleVisibleChanged;
            }

            if (toolTip.IsOpen)
                toolTip.UpdatePosition();
        }

        private void OnHandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool _visible = (bool)e.NewValue;
            if (!_visible)
                IsOpen = false;
        }

        [System.ComponentModel.Bindable(true), System.ComponentModel.Category("Layout")]
        public UIElement PlacementTarget
        {
            get
            {
                return (UIElement)GetValue(PlacementTargetProperty);
            }

            set
            {
                SetValue(PlacementTargetProperty, value);
            }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public event EventHandler Opened;

        private static void OnIsOpened(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as GlobalToolTip;
            bool _isOpen = (bool)e.NewValue;

            c.Visibility = _isOpen ? Visibility.Visible : Visibility.Collapsed;
            if (_isOpen)
            {
                c.UpdatePosition();
                c.OnOpened(EventArgs.Empty);
            }
            else
            {
                // Because the offsets are cleared here, each opening needs them set again before
                // IsOpen is made true.
                c.HorizontalOffset = 0;
                c.VerticalOffset = 0;
            }
        }
        protected virtual void OnOpened(EventArgs e)
        {
            Opened?.Invoke(this, e);
        }

        private void OnHandleSizeChanged(object obj, EventArgs e)
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (PlacementTarget == null || !IsOpen)
                return;

            // Positioning needs a Grid parent, laid-out FrameworkElement content and a visible
            // target; otherwise Margin stays unchanged.
            if (Parent is Grid g)
            {
                if (Content != null)
                {
                    var content = Content as FrameworkElement;
                    if (content != null)
                    {
                        if (content.ActualWidth > 0 && PlacementTarget.IsVisible)
                        {
                            double wndWidth = g.ActualWidth;
                            double wndHeight = g.ActualHeight;

                            // Maps the Grid's origin into target coordinates, which gives minus
                            // the target's offset. For example, a target at (120, 40) yields
                            // (-120, -40), which Math.Abs turns back into 120 and 40.
                            var point = g.TransformToVisual(PlacementTarget).Transform(new Point());

                            if (Placement == PlacementMode.Left)
                            {
                                // Here the right edge of the content meets the target's left edge.
                                // With the target at X 120 and a desired width of 100, Margin.Left
                                // is 20.
                                Margin = new Thickness(Math.Abs(point.X) - content.DesiredSize.Width, Math.Abs(point.Y) + VerticalOffset, 0, 0);
                            }
                            else if (Placement == PlacementMode.Bottom)
                            {
                                var top = Math.Abs(point.Y) + (PlacementTarget as FrameworkElement).ActualHeight + VerticalOffset;
                                var left = Math.Abs(point.X) + HorizontalOffset;
                                double height = content.ActualHeight;
                                double width = content.ActualWidth;
                                // Take an 800 by 600 Grid with an 80 by 30 target at (700, 550)
                                // and 200 by 100 content: left 700 overflows and is clamped to
                                // 600.
                                if (left + width > g.ActualWidth)
                                {
                                    left = g.ActualWidth - width;
                                }
                                // In the same example, top 580 overflows, so the tip flips above
                                // the target: 580 - 100 - 30 = 450.
                                if (top + height > g.ActualHeight)
                                {
                                    top = top - height - (PlacementTarget as FrameworkElement).ActualHeight;
                                }
                                Margin = new Thickness(left, top, 0, 0);
                            }
                            else if (Placement == PlacementMode.Right)
                            {
                                var top = Math.Abs(point.Y) + VerticalOffset;
                                var left = Math.Abs(point.X) + HorizontalOffset + (PlacementTarget as FrameworkElement).ActualWidth;
                                double height = content.ActualHeight;
                                double width = content.ActualWidth;
                                // Bottom overflow pins the tip to the Grid's bottom edge. Right
                                // overflow moves it to end at the target's left edge, dropping
                                // HorizontalOffset.
                                if (top + height > g.ActualHeight)
                                {
                                    top = g.ActualHeight - height;
                                }
                                if (left + width > g.ActualWidth)
                                {
                                    left = Math.Abs(point.X) - content.ActualWidth;
                                }
                                Margin = new Thickness(left, top, 0, 0);
                            }
                            else
                            {
                                Logger.Error("you are loss the UpdatePosition type !");
                            }
                        }
                    }
                }
            }
        }
    }
}
