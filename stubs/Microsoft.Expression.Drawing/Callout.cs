// Stand-in for Microsoft.Expression.Drawing (Blend SDK): the Callout control, a speech bubble
// around its content whose pointer reaches AnchorPoint (relative to the bubble's size).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Expression.Media;

namespace Microsoft.Expression.Media
{
    public enum CalloutStyle { Rectangle, RoundedRectangle }
}

namespace Microsoft.Expression.Controls
{
    /// <summary>A content control drawn as a filled, outlined shape (the base of Callout).</summary>
    public abstract class CompositeContentShape : ContentControl
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Brush), typeof(CompositeContentShape), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Brush), typeof(CompositeContentShape), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    }

    public sealed class Callout : CompositeContentShape
    {

        public static readonly DependencyProperty AnchorPointProperty = DependencyProperty.Register(
            nameof(AnchorPoint), typeof(Point), typeof(Callout), new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CalloutStyleProperty = DependencyProperty.Register(
            nameof(CalloutStyle), typeof(CalloutStyle), typeof(Callout), new FrameworkPropertyMetadata(CalloutStyle.Rectangle, FrameworkPropertyMetadataOptions.AffectsRender));

        public Point AnchorPoint { get => (Point)GetValue(AnchorPointProperty); set => SetValue(AnchorPointProperty, value); }
        public CalloutStyle CalloutStyle { get => (CalloutStyle)GetValue(CalloutStyleProperty); set => SetValue(CalloutStyleProperty, value); }

        /// <summary>Draws the bubble behind the content; the pointer leaves from the edge nearest the anchor.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = new Size(ActualWidth, ActualHeight);
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            double radius = CalloutStyle == CalloutStyle.RoundedRectangle ? Math.Min(6, Math.Min(size.Width, size.Height) / 4) : 0;
            Geometry bubble = new RectangleGeometry(new Rect(size), radius, radius);
            var anchor = new Point(AnchorPoint.X * size.Width, AnchorPoint.Y * size.Height);
            if (!new Rect(size).Contains(anchor))
            {
                var center = new Point(size.Width / 2, size.Height / 2);
                double half = Math.Min(size.Width, size.Height) / 8;
                bool vertical = Math.Abs(anchor.Y - center.Y) / size.Height >= Math.Abs(anchor.X - center.X) / size.Width;
                Point a, b;
                if (vertical)
                {
                    double y = anchor.Y < 0 ? 0 : size.Height, x = Math.Max(radius + half, Math.Min(size.Width - radius - half, anchor.X));
                    a = new Point(x - half, y);
                    b = new Point(x + half, y);
                }
                else
                {
                    double x = anchor.X < 0 ? 0 : size.Width, y = Math.Max(radius + half, Math.Min(size.Height - radius - half, anchor.Y));
                    a = new Point(x, y - half);
                    b = new Point(x, y + half);
                }
                var pointer = new PathGeometry(new[] { new PathFigure(a, new PathSegment[] { new LineSegment(anchor, true), new LineSegment(b, true) }, true) });
                bubble = new CombinedGeometry(GeometryCombineMode.Union, bubble, pointer);
            }
            drawingContext.DrawGeometry(Fill, Stroke == null ? null : new Pen(Stroke, 1), bubble);
        }
    }
}
