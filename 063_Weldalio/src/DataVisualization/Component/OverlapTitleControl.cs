using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The title of a line laid over a chart (an overlaid indicator or security), which
    /// OverIndicatorTitleManager puts on the chart mask: the title's texts in the line's
    /// colour, a button that hides or shows the line and one that deletes it. The buttons only tell
    /// the owner (DeleteAction, HideAction, ShowAction); the owner removes the line and the title.
    /// A hidden line's title stays, greyed.
    /// </summary>
    public class OverlapTitleControl : DockPanel
    {
        private readonly Security _security;
        private readonly string _brushKey;
        private readonly StackPanel _texts = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        private readonly Label _visibleButton = new Label { Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
        private List<string> _titleMsg;

        public event Action<Security> DeleteAction;
        public event Action<Security, List<string>> HideAction;
        public event Action<Security, List<string>, string> ShowAction;

        /// <summary>
        /// Whether a double click on the title's texts hides or shows the line, as its button does.
        /// </summary>
        public bool TitleDoubleClick { get; set; } = true;

        /// <summary>
        /// Whether the line is hidden (the title is then greyed and its button offers to show it).
        /// </summary>
        public bool OverlapLineHide { get; private set; }

        public OverlapTitleControl(Security security, List<string> titleMsg, string brushKey, bool overlapLineHide)
        {
            _security = security;
            _brushKey = brushKey;
            LastChildFill = false;
            Children.Add(_texts);
            _texts.MouseLeftButtonDown += (sender, e) =>
            {
                if (TitleDoubleClick && e.ClickCount == 2)
                {
                    ToggleLine();
                    e.Handled = true;
                }
            };
            _visibleButton.MouseLeftButtonDown += (sender, e) =>
            {
                ToggleLine();
                e.Handled = true;
            };
            Children.Add(_visibleButton);
            var deleteButton = new Label
            {
                Margin = new Thickness(2, 0, 2, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Content = new WeldalioIcon("DrawingGroup.Deleted"),
            };
            deleteButton.MouseLeftButtonDown += (sender, e) =>
            {
                DeleteAction?.Invoke(_security);
                e.Handled = true;
            };
            Children.Add(deleteButton);
            UpdateTitle(titleMsg, overlapLineHide);
        }

        /// <summary>
        /// Shows these texts, in the line's colour, or greyed when the line is hidden.
        /// </summary>
        public void UpdateTitle(List<string> titleMsg, bool overlapLineHide)
        {
            _titleMsg = titleMsg ?? new List<string>();
            OverlapLineHide = overlapLineHide;
            _texts.Children.Clear();
            foreach (var msg in _titleMsg)
            {
                var text = new TextBlock
                {
                    Text = msg,
                    FontSize = Theme.Fonts.Smaller,
                    Margin = new Thickness(0, 0, 6, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                };
                text.SetForegroundKey(overlapLineHide || string.IsNullOrEmpty(_brushKey) ? BrushKeys.C2 : _brushKey);
                _texts.Children.Add(text);
            }
            _visibleButton.Content = new WeldalioIcon(overlapLineHide ? "DrawingGroup.Claw.VisibleItem" : "DrawingGroup.Claw.HideItem");
        }

        private void ToggleLine()
        {
            if (OverlapLineHide)
            {
                UpdateTitle(_titleMsg, false);
                ShowAction?.Invoke(_security, _titleMsg, _brushKey);
            }
            else
            {
                UpdateTitle(_titleMsg, true);
                HideAction?.Invoke(_security, _titleMsg);
            }
        }
    }
}
