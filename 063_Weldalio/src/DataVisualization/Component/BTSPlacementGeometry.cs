/*
 * Positions the hover popup of a K-line trade marker icon beside the icon, keeping it clear of the
 * icon, the cursor and the screen edge. Attach measures the popup content and converts the icon,
 * work area and cursor into DIPs. It hands them to ChooseLocation, which uses only the small
 * readonly geometry structs, and stores the chosen top-left as offsets from the mouse point. The
 * last placed size lives in captured locals. Placement runs again when the content's arranged size
 * changes or the host window moves or resizes, and those handlers are removed when the popup
 * closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace Weldalio.DataVisualization.Component;

internal readonly struct BtsPlacementPoint
{
    public BtsPlacementPoint(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double X { get; }
    public double Y { get; }
}

internal readonly struct BtsPlacementSize
{
    public BtsPlacementSize(double width, double height)
    {
        Width = width;
        Height = height;
    }

    public double Width { get; }
    public double Height { get; }
}

internal readonly struct BtsPlacementRect
{
    public BtsPlacementRect(double left, double top, double width, double height)
    {
        Left = left;
        Top = top;
        Width = width;
        Height = height;
    }

    public double Left { get; }
    public double Top { get; }
    public double Width { get; }
    public double Height { get; }
    public double Right => Left + Width;
    public double Bottom => Top + Height;

    /// <summary>
    /// Inclusive on every edge, so a rect equal to this one counts as contained and a popup exactly
    /// the size of the work area still fits.
    /// </summary>
    public bool Contains(BtsPlacementRect other) =>
        Left <= other.Left && Top <= other.Top &&
        Right >= other.Right && Bottom >= other.Bottom;

    /// <summary>
    /// Strict comparisons, so rectangles that only share an edge do not intersect; e.g. one ending
    /// at x=100 and one starting at x=100 give false.
    /// </summary>
    public bool IntersectsWith(BtsPlacementRect other) =>
        Left < other.Right && Right > other.Left &&
        Top < other.Bottom && Bottom > other.Top;
}

internal static class BtsPopupPlacement
{
    /// <summary>
    /// Places the popup at once and keeps it placed while it is open; the fallback offsets,
    /// measured from the mouse point, are used whenever no icon-based placement can be computed.
    /// </summary>
    internal static void Attach(WeldalioPopUp popUp, ChartCandleSeriesIcon icon, double fallbackOffsetX, double fallbackOffsetY)
    {
        var content = popUp.Child as FrameworkElement;
        // With no measurable child or no anchor icon there is nothing to place against, so the
        // popup opens at the fallback offset and no handlers are attached.
        if (content == null || icon == null)
        {
            UseFallback();
            return;
        }

        // Kept in a variable so the same delegate instance can be unsubscribed both from inside
        // the handler and from the Closed handler.
        EventHandler onLayoutUpdated = null;
        // Size of the last successful placement; it stays 0 until TryPlace succeeds.
        double appliedWidth = 0;
        double appliedHeight = 0;
        void UseFallback()
        {
            popUp.HorizontalOffset = fallbackOffsetX;
            popUp.VerticalOffset = fallbackOffsetY;
            popUp.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
        }

        // Compute the first placement from the measured size.
        // LayoutUpdated stops if the popup closes while measurement/layout runs.
        content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        appliedWidth = 0;
        appliedHeight = 0;
        // Measuring with infinite space gives the content's natural size before arrange; if
        // TryPlace rejects it (size 0, icon not yet in a loaded canvas), the fallback applies for
        // now and a later layout pass can still place it, because the applied size is still 0.
        if (!TryPlace(content.DesiredSize.Width, content.DesiredSize.Height))
        {
            UseFallback();
        }
        else
        {
            appliedWidth = content.DesiredSize.Width;
            appliedHeight = content.DesiredSize.Height;
        }

        void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (!popUp.IsOpen)
            {
                content.LayoutUpdated -= onLayoutUpdated;
                return;
            }
            // Placement is recomputed here only when the arranged size differs from the last
            // placed size, because LayoutUpdated also fires for unrelated layout passes.
            if (content.ActualWidth == appliedWidth && content.ActualHeight == appliedHeight)
            {
                return;
            }
            // The applied size changes only on success, so a failed attempt is tried again on the
            // next layout pass with the same size.
            if (TryPlace(content.ActualWidth, content.ActualHeight))
            {
                appliedWidth = content.ActualWidth;
                appliedHeight = content.ActualHeight;
            }
        }
        onLayoutUpdated = OnLayoutUpdated;
        content.LayoutUpdated += onLayoutUpdated;

        // Reposition when the host window moves or resizes.
        var hostWindow = Window.GetWindow(icon);
        // A move or resize shifts the icon on screen but not the popup size, so the last applied
        // size is reused; if nothing was placed yet it is 0 and TryPlace returns false.
        void OnRepositionRequested(object sender, EventArgs e)
        {
            if (popUp.IsOpen)
            {
                TryPlace(appliedWidth, appliedHeight);
            }
        }
        void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (popUp.IsOpen)
            {
                TryPlace(appliedWidth, appliedHeight);
            }
        }
        EventHandler onLocationChanged = OnRepositionRequested;
        SizeChangedEventHandler onWindowSizeChanged = OnWindowSizeChanged;
        if (hostWindow != null)
        {
            hostWindow.LocationChanged += onLocationChanged;
            hostWindow.SizeChanged += onWindowSizeChanged;
        }

        popUp.Closed += (_, _) =>
        {
            content.LayoutUpdated -= onLayoutUpdated;
            if (hostWindow != null)
            {
                hostWindow.LocationChanged -= onLocationChanged;
                hostWindow.SizeChanged -= onWindowSizeChanged;
            }
        };

        // Returns false without touching the popup when the size is not positive or the icon is
        // not a loaded child of a Canvas that has a presentation source; callers decide whether to
        // fall back.
        bool TryPlace(double popupWidth, double popupHeight)
        {
            if (popupWidth <= 0 || popupHeight <= 0)
            {
                return false;
            }

            var canvas = icon.Parent as Canvas;
            var presentationSource = canvas == null ? null : PresentationSource.FromVisual(canvas);
            if (canvas == null || presentationSource?.CompositionTarget == null ||
                !icon.IsLoaded || !canvas.Children.Contains(icon))
            {
                return false;
            }

            // PointToScreen and Cursor.Position give device pixels; this transform turns them into
            // DIPs to match popup sizes and offsets.
            var deviceToDip = presentationSource.CompositionTarget.TransformFromDevice;
            var visualTopLeft = icon.PointToScreen(new Point(0, 0));
            var virtualTopLeft = deviceToDip.Transform(visualTopLeft);
            // The monitor lookup needs integer device pixels, so the untransformed icon corner is
            // rounded away from zero (10.5 becomes 11).
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(
                (int)Math.Round(visualTopLeft.X, MidpointRounding.AwayFromZero),
                (int)Math.Round(visualTopLeft.Y, MidpointRounding.AwayFromZero))).WorkingArea;
            // The working area's origin and also its width and height go through the same
            // device-to-DIP transform before reaching the calculator.
            var workArea = deviceToDip.Transform(new Point(screen.Left, screen.Top));
            var workAreaBottomRight = deviceToDip.Transform(new Point(screen.Width, screen.Height));
            // Prefers the arranged size, then the render size, then 16 DIPs, so an icon that has
            // not been arranged still gives a usable box.
            double iconWidth = PositiveOrFallback(icon.ActualWidth, icon.RenderSize.Width, 16);
            double iconHeight = PositiveOrFallback(icon.ActualHeight, icon.RenderSize.Height, 16);

            // Guard area around the K-line icon.
            var iconGuard = new Rect(virtualTopLeft, new Size(iconWidth, iconHeight));
            // Because this 12-DIP inflation equals Gap, the calculator's first candidate lands
            // exactly on the guard's bottom-right corner, which its avoidance test accepts.
            iconGuard.Inflate(12, 12);
            var iconGuardRect = new BtsPlacementRect(iconGuard.Left, iconGuard.Top, iconGuard.Width, iconGuard.Height);
            var screenMouse = System.Windows.Forms.Cursor.Position;
            var mousePoint = deviceToDip.Transform(new Point(screenMouse.X, screenMouse.Y));
            var selected = BtsPopupPlacementCalculator.ChooseLocation(
                new BtsPlacementSize(popupWidth, popupHeight),
                new BtsPlacementPoint(virtualTopLeft.X, virtualTopLeft.Y),
                new BtsPlacementSize(iconWidth, iconHeight),
                new BtsPlacementRect(workArea.X, workArea.Y, workAreaBottomRight.X, workAreaBottomRight.Y),
                iconGuardRect,
                new BtsPlacementPoint(mousePoint.X, mousePoint.Y),
                BtsPopupPlacementCalculator.Gap);

            // Offsets are relative to the mouse pointer.
            popUp.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            // With MousePoint placement the offsets are relative to the cursor; e.g. selected
            // (428, 300) with the mouse at (400, 290) gives offsets 28 and 10.
            popUp.HorizontalOffset = selected.X - mousePoint.X;
            popUp.VerticalOffset = selected.Y - mousePoint.Y;
            return true;
        }
    }

    /// <summary>
    /// NaN fails both tests, so (0, NaN, 16) gives 16, while (0, 18, 16) gives 18.
    /// </summary>
    internal static double PositiveOrFallback(double first, double second, double fallback)
    {
        if (first > 0)
        {
            return first;
        }
        if (!(second > 0))
        {
            return fallback;
        }
        return second;
    }
}

internal static class BtsPopupPlacementCalculator
{
    // Keep the UI-like API without Application, Visual or WPF measurement.
    internal const double Gap = 12;
    /// <summary>
    /// Half the side of the square kept free around the cursor, so the box is 4x4 DIPs centred on
    /// the mouse point.
    /// </summary>
    internal const double CursorGuardRadius = 2;

    internal static BtsPlacementPoint ChooseLocation(
        BtsPlacementSize popupSize,
        BtsPlacementPoint iconTopLeft,
        BtsPlacementSize iconSize,
        BtsPlacementRect workArea,
        BtsPlacementRect iconGuardRect,
        BtsPlacementPoint mousePoint,
        double gap)
    {
        BtsPlacementPoint Point(double x, double y) => new(x, y);

        var iconPoint = iconTopLeft;
        var iconVisualSize = iconSize;
        var size = popupSize;
        var cursor = new BtsPlacementRect(mousePoint.X - CursorGuardRadius, mousePoint.Y - CursorGuardRadius, CursorGuardRadius * 2, CursorGuardRadius * 2);

        // Candidates in order: below-right, above-left, above-right, below-left of the icon.
        var outsideIconCandidates = new[]
        {
            Point(iconPoint.X + iconVisualSize.Width + gap, iconPoint.Y + iconVisualSize.Height + gap),
            Point(iconPoint.X - size.Width - gap, iconPoint.Y - size.Height - gap),
            Point(iconPoint.X + iconVisualSize.Width + gap, iconPoint.Y - size.Height - gap),
            Point(iconPoint.X - size.Width - gap, iconPoint.Y + iconVisualSize.Height + gap)
        };

        // Take the first candidate that clears the icon guard on both axes,
        // lies fully inside the work area and does not cover the cursor.
        for (int rule = 0; rule < outsideIconCandidates.Length; rule++)
        {
            // Example: icon at (100,100) sized 16x16, gap 12, popup 200x80, guard
            // (88,88)-(128,128). The below-right candidate is (128,128); its X and Y equal the
            // guard's Right and Bottom, so it avoids the icon.
            var candidate = outsideIconCandidates[rule];
            var rect = new BtsPlacementRect(candidate.X, candidate.Y, size.Width, size.Height);
            // An axis passes when the popup starts at or past the guard's far edge or ends at or
            // before its near edge; both axes must pass, which is stricter than a non-intersection
            // test.
            bool avoidsIconX = candidate.X >= iconGuardRect.Right ||
                               rect.Right <= iconGuardRect.Left;
            bool avoidsIconY = candidate.Y >= iconGuardRect.Bottom ||
                               rect.Bottom <= iconGuardRect.Top;
            if (avoidsIconX && avoidsIconY &&
                workArea.Contains(rect) && !rect.IntersectsWith(cursor))
            {
                return candidate;
            }
        }

        // When no candidate fits, clamp the first choice instead of
        // forcing negative or off-screen coordinates.
        return ClampToWorkArea(outsideIconCandidates[0], popupSize, workArea);
    }

    private static BtsPlacementPoint ClampToWorkArea(
        BtsPlacementPoint location,
        BtsPlacementSize size,
        BtsPlacementRect workArea)
    {
        // The upper bound never drops below the work area's start, so an oversized popup is pinned
        // to the left or top edge; e.g. left 0, width 1920, popup 200 wide, X 1800 gives maxX 1720
        // and X 1720.
        double maxX = Math.Max(workArea.Left, workArea.Right - size.Width);
        double maxY = Math.Max(workArea.Top, workArea.Bottom - size.Height);
        return new BtsPlacementPoint(
            Math.Min(Math.Max(location.X, workArea.Left), maxX),
            Math.Min(Math.Max(location.Y, workArea.Top), maxY));
    }
}
