/*
 * Builds a vertical column of icon-and-label buttons, one per entry in Features, docked at the top
 * of a supplied DockPanel. A click does not restyle anything directly. It runs the left-sidebar
 * change command with an open or close request. Highlighting changes only when a
 * LegacySideBarSelectionChangedEvent arrives through the event aggregator. _selectedKey is shared
 * by both paths: the click handler reads it to pick open or close, and the event handler updates
 * it and repaints every button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using EventAggregatorExtension = Weldalio.Sdk.IEventAggregatorExtension;
using WindowsMediaStretch = System.Windows.Media.Stretch;
using System.Windows.Controls;

namespace Product.Voyager
{
    internal sealed class LegacySideBarButtonPanel
    {
        /// <summary>
        /// Array order is the top-to-bottom button order, because each button is docked Top as it
        /// is added. Each feature key is also what set_ui_text receives for the label.
        /// </summary>
        private static readonly (string FeatureKey, string Icon)[] Features =
        {
            ("LeftSideBar.AIME", "DrawingGroup.LeftSideBar.AIME"),
            ("LeftSideBar.Watch", "DrawingGroup.LeftSideBar.WatchAssist"),
            ("LeftSideBar.NewxBox", "DrawingGroup.LeftSideBar.NewsBox"),
            ("LeftSideBar.Lgt", "DrawingGroup.LeftSideBar.LGT"),
            ("LeftSideBar.Diagnosis", "DrawingGroup.LeftSideBar.Diagnosis"),
            ("LeftSideBar.MiniApp", "DrawingGroup.LeftSideBar.MiniApp"),
            ("LeftSideBar.Decision", "DrawingGroup.LeftSideBar.Decision")
        };

        private readonly DockPanel _target;
        /// <summary>
        /// Keeps each button's icon and label by feature key so OnSelectionChanged can recolor
        /// them. A repeated key would overwrite the earlier entry.
        /// </summary>
        private readonly Dictionary<string, (WeldalioIcon Icon, TextBlock Text)> _buttons = new();
        /// <summary>
        /// Null means no button is highlighted.
        /// </summary>
        private string _selectedKey;

        public LegacySideBarButtonPanel(DockPanel target)
        {
            _target = target;
            foreach (var feature in Features)
            {
                AddButton(feature.FeatureKey, feature.Icon);
            }

            // With no aggregator the buttons still send commands, but they never change their
            // highlight.
            var eventAggregator = AggregatorInstance.EventAggregator;
            if (eventAggregator is null)
            {
                return;
            }

            EventAggregatorExtension.Subscribe<LegacySideBarSelectionChangedEvent>(eventAggregator, OnSelectionChanged);
        }

        private void AddButton(string featureKey, string iconKey)
        {
            var icon = new WeldalioIcon(iconKey)
            {
                Width = 22,
                Height = 22,
                Margin = new Thickness(0, 16, 0, 0),
                IconFillKey = BrushKeys.C2,
                IconFillHoverKey = BrushKeys.Gray10,
                IconStretch = WindowsMediaStretch.None,
            };
            var text = new TextBlock
            {
                FontSize = 12,
                Margin = new Thickness(0, 4, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
            };
            text.set_ui_text(featureKey);
            text.SetForegroundKey(BrushKeys.C2);

            var stackPanel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            stackPanel.SetBackgroundKey(BrushKeys.Transparent);
            stackPanel.Children.Add(icon);
            stackPanel.Children.Add(text);
            // The lambda captures this button's featureKey, so each button toggles only its own
            // feature.
            stackPanel.MouseDown += (_, _) => ToggleFeature(featureKey);
            _target.AddChild(stackPanel, Dock.Top);
            _buttons[featureKey] = (icon, text);
        }

        /// <summary>
        /// For example, with _selectedKey "LeftSideBar.Watch", clicking Watch sends IsOpen false
        /// and clicking AIME sends IsOpen true.
        /// </summary>
        private void ToggleFeature(string featureKey)
        {
            ConsoleCommands.LeftSideBarChangeCommand.command.Execute(
                new Weldalio.Sdk.LeftSideBarChangeEventArgs
                {
                    BtnName = featureKey,
                    IsOpen = !string.Equals(_selectedKey, featureKey),
                    UpdateSetting = true,
                },
                Application.Current.MainWindow);
        }

        private void OnSelectionChanged(LegacySideBarSelectionChangedEvent args)
        {
            if (args is null)
            {
                return;
            }

            // A deselect clears the key only if it names the highlighted feature. A late deselect
            // of an older feature therefore cannot unhighlight a newer one.
            if (args.IsSelected)
            {
                _selectedKey = args.FeatureKey;
            }
            else if (string.Equals(_selectedKey, args.FeatureKey, StringComparison.Ordinal))
            {
                _selectedKey = null;
            }

            // Every button is repainted, so at most one is highlighted. A selected key that is not
            // in _buttons highlights none.
            foreach (var item in _buttons)
            {
                var isSelected = string.Equals(item.Key, _selectedKey, StringComparison.Ordinal);
                item.Value.Icon.IconFillKey = isSelected ? BrushKeys.T3 : BrushKeys.C2;
                item.Value.Icon.IconFillHoverKey = isSelected ? BrushKeys.T4 : BrushKeys.Gray10;
                item.Value.Text.SetForegroundKey(isSelected ? BrushKeys.T3 : BrushKeys.C2);
            }
        }
    }
}
