using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A short message shown in a popup beside (or over) an element and closed after some seconds:
    /// the text of a resource key, then a plain text, either may be
    /// empty. With no element the popup is placed by the mode alone (MousePoint: at the mouse).
    /// </summary>
    public class TippBox : UserControl
    {
        private const int DefaultSeconds = 1;

        private readonly UIElement target;
        public readonly TextBlock m_tip_text_block;
        private PlacementMode mode = PlacementMode.Center;
        private double verticalOffset;
        private double horizontalOffset;
        private int seconds = DefaultSeconds;
        private bool closeOnClick;
        private Popup popup;

        public TippBox(string tip, UIElement targetElement) : this(tip, null, targetElement)
        {
        }

        private TippBox(string tip, string text, UIElement targetElement)
        {
            target = targetElement;
            var block = m_tip_text_block = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(12, 6, 12, 6) };
            block.SetForegroundKey(BrushKeys.C1);
            if (!string.IsNullOrEmpty(tip))
            {
                var keyed = new Run();
                keyed.SetResourceReference(Run.TextProperty, tip);
                block.Inlines.Add(keyed);
            }
            if (!string.IsNullOrEmpty(text))
            {
                block.Inlines.Add(new Run(text));
            }
            var border = new Border { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(1), Child = block };
            border.SetBackgroundKey(BrushKeys.F2);
            border.SetBorderBrushKey(BrushKeys.L2);
            Content = border;
        }

        public void SetPlacementTarget(PlacementMode placement)
        {
            mode = placement;
        }

        public void Show()
        {
            popup = new Popup
            {
                Child = this,
                PlacementTarget = target,
                Placement = mode,
                VerticalOffset = verticalOffset,
                HorizontalOffset = horizontalOffset,
                AllowsTransparency = true,
                StaysOpen = true,
            };
            popup.IsOpen = true;
            if (closeOnClick)
            {
                MouseLeftButtonUp += (sender, e) => popup.IsOpen = false;
                return;
            }
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Math.Max(seconds, 1)) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                popup.IsOpen = false;
            };
            timer.Start();
        }

        public static TippBox Show(string tip, UIElement targetElement, PlacementMode mode = PlacementMode.Center, int times = DefaultSeconds)
        {
            return Show(tip, null, targetElement, mode, times);
        }

        public static TippBox Show(string tip, string text, UIElement targetElement, PlacementMode mode = PlacementMode.Center, int times = DefaultSeconds)
        {
            var box = new TippBox(tip, text, targetElement) { mode = mode, seconds = times };
            box.Show();
            return box;
        }

        public static TippBox Show(string tip, string text, UIElement targetElement, PlacementMode mode, double verticalOffset, double horizontalOffset = 0, int times = DefaultSeconds)
        {
            var box = new TippBox(tip, text, targetElement) { mode = mode, seconds = times, verticalOffset = verticalOffset, horizontalOffset = horizontalOffset };
            box.Show();
            return box;
        }

        public static TippBox Show(string tip, string text, UIElement targetElement, PlacementMode mode, double verticalOffset, double horizontalOffset, TippKind kind)
        {
            return Show(tip, text, targetElement, mode, verticalOffset, horizontalOffset);
        }

        public static TippBox Show(string tip, string text, UIElement targetElement, PlacementMode mode, double verticalOffset, double horizontalOffset, TippBoxType type)
        {
            var box = new TippBox(tip, text, targetElement) { mode = mode, verticalOffset = verticalOffset, horizontalOffset = horizontalOffset, closeOnClick = true };
            box.Show();
            return box;
        }
    }
}
