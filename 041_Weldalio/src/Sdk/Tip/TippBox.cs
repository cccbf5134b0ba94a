using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Tip
{
    /// <summary>
    /// A short tip shown in a popup beside an element (its placement and offsets), closed after a
    /// number of seconds or on a click. Its text is the application's string resource of the
    /// message key (none for an empty key) followed by the given text.
    /// </summary>
    public class TippBox : Border
    {
        readonly Popup popup = new Popup { AllowsTransparency = true, Placement = PlacementMode.Center };
        readonly DispatcherTimer timer = new DispatcherTimer();

        /// <summary>The tip's text, for callers that restyle it.</summary>
        public readonly TextBlock m_tip_text_block;

        public TippBox(string messageKey, UIElement placementTarget, string text = "")
        {
            var block = m_tip_text_block = new TextBlock
            {
                Text = MessageText(messageKey, text),
                Padding = new Thickness(13, 2, 13, 2),
                VerticalAlignment = VerticalAlignment.Center
            };
            block.SetForegroundKey(BrushKeys.DataUnchanged);
            block.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
            CornerRadius = new CornerRadius(13);
            SetResourceReference(BackgroundProperty, BrushKeys.Blue4);
            Child = block;
            popup.Child = this;
            popup.PlacementTarget = placementTarget;
            popup.PreviewMouseLeftButtonDown += (sender, e) => Close();
            timer.Tick += (sender, e) => Close();
        }

        /// <summary>The text of a tip: the key's string resource, then the text.</summary>
        public static string MessageText(string messageKey, string text)
        {
            return (string.IsNullOrEmpty(messageKey) ? string.Empty : Helpers.TryFindAppStringResource(messageKey)) + (text ?? string.Empty);
        }

        public void SetPlacementTarget(PlacementMode mode)
        {
            popup.Placement = mode;
        }

        /// <summary>Opens the tip for timespan seconds (1 unless given).</summary>
        public void Show()
        {
            Show(1);
        }

        void Show(int timespan)
        {
            popup.IsOpen = true;
            timer.Stop();
            timer.Interval = TimeSpan.FromSeconds(Math.Max(timespan, 1));
            timer.Start();
        }

        void Close()
        {
            timer.Stop();
            popup.IsOpen = false;
        }

        public static void Show(string messageKey, UIElement uie, PlacementMode mode = PlacementMode.Center, int timespan = 1)
        {
            Show(messageKey, string.Empty, uie, mode, 0, 0, timespan);
        }

        public static void Show(string messageKey, string text, UIElement uie, PlacementMode mode = PlacementMode.Center, int timespan = 1)
        {
            Show(messageKey, text, uie, mode, 0, 0, timespan);
        }

        public static void Show(string messageKey, string text, UIElement uie, PlacementMode mode, double verticalOffset, double horizontalOffset, TippKind kind)
        {
            Show(messageKey, text, uie, mode, verticalOffset, horizontalOffset);
        }

        public static TippBox Show(string messageKey, string text, UIElement uie, PlacementMode mode, double verticalOffset, double horizontalOffset, int timespan = 1)
        {
            var tip = new TippBox(messageKey, uie, text);
            tip.popup.Placement = mode;
            tip.popup.VerticalOffset = verticalOffset;
            tip.popup.HorizontalOffset = horizontalOffset;
            tip.Show(timespan);
            return tip;
        }
    }
}
