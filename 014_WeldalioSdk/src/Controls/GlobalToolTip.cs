/*
 * Provides a tooltip-like overlay that sits inside a Grid and places itself by setting its own
 * Margin, without opening a separate window. Setting IsOpen to true makes it visible, positions it
 * relative to PlacementTarget, then raises Opened. Setting IsOpen to false collapses it and zeroes
 * both offsets. It closes itself when the target becomes hidden. It repositions when its own size
 * changes, or when the target changes while it is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk.Controls
{
    [System.ComponentModel.DefaultEvent("Opened")]
    public class GlobalToolTip: ContentControl
    {
        //注册依赖属性 需要设置绑定的 控件
        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register(nameof(PlacementTarget), typeof(UIElement), typeof(GlobalToolTip), new FrameworkPropertyMetadata(null, OnPlacementTargetChanged));

        /// <summary>
        /// Moves the IsVisibleChanged subscription from the old target to the new one, so only the
        /// current target can close the tooltip.
        /// </summary>
        private static void OnPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var globalToolTip = d as GlobalToolTip;
            var oldValue = e.OldValue as UIElement;
            if (oldValue != null)
            {
                oldValue.IsVisibleChanged -= globalToolTip.OnHandleVisibleChanged;
            }
            var newValue = e.NewValue as UIElement;
            if (newValue != null)
            {
                newValue.IsVisibleChanged += globalToolTip.OnHandleVisibleChanged;
            }
            if (globalToolTip.IsOpen)
            {
                globalToolTip.UpdatePosition();
            }
        }

        private void OnHandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any change of the target to not visible sets IsOpen to false, which collapses the
            // tooltip through OnIsOpened.
            if(Convert.ToBoolean(e.NewValue) == false)
            {
                this.IsOpen = false;
            }
        }

        [System.ComponentModel.Bindable(true), System.ComponentModel.Category("Layout")]
        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        

        /// <summary>
        /// Defaults to false. Every change runs OnIsOpened, which keeps Visibility in step with
        /// this value.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(GlobalToolTip), new FrameworkPropertyMetadata(false, OnIsOpened));

        public bool IsOpen
        {
            get => Convert.ToBoolean(GetValue(IsOpenProperty));
            set => SetValue(IsOpenProperty, value);
        }

        public event EventHandler Opened;
        private static void OnIsOpened(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var globalToolTip = d as GlobalToolTip;
            var isOpen = Convert.ToBoolean(e.NewValue);
            // When opening, the tooltip is positioned before Opened is raised, so handlers see the
            // final Margin. When closing, both offsets reset to 0, so a caller must set them again
            // before each open.
            globalToolTip.Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;
            if (isOpen)
            {
                globalToolTip.UpdatePosition();
                globalToolTip.OnOpened(EventArgs.Empty);
            }
            else
            {
                globalToolTip.HorizontalOffset = 0;
                globalToolTip.VerticalOffset = 0;
            }
        }

        /// <summary>
        /// 设置方向
        /// </summary>
        public PlacementMode Placement { get; set; } = PlacementMode.Left;
        protected virtual void OnOpened(EventArgs e)
        {
            Opened?.Invoke(this, e);
        }

        public double VerticalOffset { get; set; }

        public double HorizontalOffset { get; set; }

        public GlobalToolTip()
        {
            // Left and Top alignment let Margin.Left and Margin.Top act as the tooltip's
            // coordinates inside the parent Grid.
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            // Content measured after opening can change size, so SizeChanged reruns placement with
            // the new size.
            this.SizeChanged += OnHandleSizeChanged;
        }

        private void OnHandleSizeChanged(object obj, EventArgs e)
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            // Positioning needs an open tooltip, a target, a Grid parent and FrameworkElement
            // content. Without any of these the Margin stays unchanged.
            if (PlacementTarget == null || !IsOpen)
            {
                return;
            }
            var panel = Parent as Grid;
            if (panel != null && Content != null)
            {
                var content = Content as FrameworkElement;
                if (content != null && PlacementTarget.IsVisible)
                {
                    // Maps the Grid origin into the target's coordinates. That gives the negated
                    // target position, and Math.Abs turns it back. For example, a target at (120,
                    // 40) in the Grid gives ps = (-120, -40), which becomes 120 and 40.
                    Point ps = panel.TransformToVisual(PlacementTarget).Transform(new Point(0, 0));

                    if (Placement == PlacementMode.Left)
                    {
                        // Left placement puts the content's right edge at the target's left edge,
                        // using DesiredSize.Width. The top lines up with the target plus
                        // VerticalOffset, and HorizontalOffset is ignored.
                        Margin = new Thickness(Math.Abs(ps.X)- (Content as FrameworkElement).DesiredSize.Width,Math.Abs(ps.Y)+ VerticalOffset,0,0);
                    }
                    else if (Placement == PlacementMode.Bottom)
                    {
                        //控件距离顶部坐标=根据坐标 + 目标控件高 + 距离顶部
                        double y = Math.Abs(ps.Y) + (PlacementTarget as FrameworkElement).ActualHeight + VerticalOffset;
                        // For example: target at (100, 300), target height 20, VerticalOffset 4,
                        // content 150×80, Grid 400×350. Then y = 324, and 324 + 80 > 350, so y
                        // becomes 324 − 80 − 20 = 224, above the target. x stays at 100 because
                        // 250 ≤ 400.
                        double x = Math.Abs(ps.X) + HorizontalOffset;
                        double height = content.ActualHeight;
                        double width = content.ActualWidth;
                        if (x + width > panel.ActualWidth)
                        {
                            //防止控件过长
                            x = panel.ActualWidth - width;
                        }
                        if (y + height > panel.ActualHeight)
                        {
                            //放置到上方
                            y = y - height - (PlacementTarget as FrameworkElement).ActualHeight;
                        }
                        Margin = new Thickness(x, y, 0, 0);

                    }
                    else if (Placement == PlacementMode.Right)
                    {
                        // Right placement starts at the target's right edge. If the content would
                        // pass the Grid bottom, it is pulled up to end at that bottom. If it would
                        // pass the right edge, it moves to the target's left side.
                        double y = Math.Abs(ps.Y) + VerticalOffset;
                        double x = Math.Abs(ps.X) + HorizontalOffset + (PlacementTarget as FrameworkElement).ActualWidth;
                        double height = content.ActualHeight;
                        double width = content.ActualWidth;
                        if (y + height > panel.ActualHeight)
                        {
                            y = panel.ActualHeight - height;
                        }
                        if (x + width > panel.ActualWidth)
                        {
                            x = Math.Abs(ps.X) - content.ActualWidth;
                        }
                        Margin = new Thickness(x, y, 0, 0);
                    }
                    else if (Placement == PlacementMode.Custom)
                    {
                        // Custom placement puts the content at the target's top-left corner,
                        // shifted by both offsets, with no overflow check.
                        Margin = new Thickness(Math.Abs(ps.X) + HorizontalOffset, Math.Abs(ps.Y) + VerticalOffset, 0, 0);
                    }
                }
            }
        }
    }
}
