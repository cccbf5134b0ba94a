using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The courier box's content (used by CourierBoxControl): one line with the newest event's
    /// category and text; a click opens the courier window below it with every event of the security, newest first
    /// (date, category, text). The box closes the window when it hides, when no event is left and on the chart
    /// group's Esc, and tells the group when the window shows or hides (the window's IsVisibleChanged).
    /// </summary>
    public class CourierContentGrid : Grid
    {
        private readonly TextBlock _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly StackPanel _rows = new StackPanel { Orientation = Orientation.Vertical };
        private readonly Popup _popup = new Popup { Placement = PlacementMode.Bottom, StaysOpen = true, AllowsTransparency = true };
        private Security _security = Security.BadSecurity;

        /// <summary>The courier window: the list of events shown in the popup.</summary>
        public Border CourierWindow { get; } = new Border { BorderThickness = new Thickness(1), Padding = new Thickness(8), MaxHeight = 360 };

        public CourierContentGrid()
        {
            _title.SetForegroundKey(BrushKeys.C2);
            Children.Add(_title);
            CourierWindow.SetBorderBrushKey(BrushKeys.F3);
            CourierWindow.SetBackgroundKey(BrushKeys.F1);
            CourierWindow.Child = new ScrollViewer { Content = _rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            _popup.Child = CourierWindow;
            _popup.PlacementTarget = this;
            Cursor = Cursors.Hand;
            MouseLeftButtonUp += (sender, e) => ResetCourierWindow(!_popup.IsOpen);
        }

        /// <summary>The events shown belong to one security: another one closes the window until its own events come.</summary>
        public Security Security
        {
            set
            {
                if (!_security.Equals(value))
                {
                    ResetCourierWindow(false);
                }
                _security = value ?? Security.BadSecurity;
            }
        }

        /// <summary>Opens or closes the courier window; it opens only when it holds an event.</summary>
        public void ResetCourierWindow(bool visible)
        {
            _popup.Width = ActualWidth > 0 ? ActualWidth : double.NaN;
            _popup.IsOpen = visible && _rows.Children.Count > 0;
        }

        /// <summary>Shows the events (the box gives them newest first): the first one on the line, all in the window.</summary>
        public void RefreshTitleInfos(List<CourierInfo> infos)
        {
            var first = infos.FirstOrDefault();
            _title.Text = first == null ? string.Empty : $"[{first.CateName}] {first.Content}";
            _title.ToolTip = first?.Content;
            _rows.Children.Clear();
            foreach (var info in infos)
            {
                var head = new TextBlock { Text = $"{info.Date}  {info.CateName}", Margin = new Thickness(0, 4, 0, 2) };
                head.SetForegroundKey(BrushKeys.C3);
                var text = new TextBlock { Text = info.Content, TextWrapping = TextWrapping.Wrap };
                text.SetForegroundKey(BrushKeys.C2);
                _rows.Children.Add(head);
                _rows.Children.Add(text);
            }
            if (_rows.Children.Count == 0)
            {
                ResetCourierWindow(false);
            }
        }
    }
}
