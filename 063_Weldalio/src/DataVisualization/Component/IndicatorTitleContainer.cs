/*
 * Builds the title bar for one chart indicator pack, keyed by the string kept in Tag, which turns
 * host requests into callbacks through the notifyHost delegate. The first element passed to
 * AddChildren sits beside a row of icon buttons, and later elements go into a dataset panel.
 * Hovering the name area shows the tool icons and hides the dataset panel. Leaving it restores the
 * layout that _isVisible calls for. For strategy packs, visibility is tied to
 * CurrentStrategyContext.CurrentStrategyId, so only the bar whose key matches that id stays shown,
 * and each bar follows changes through the StrategyIdChanged event while it is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    using Weldalio.UI.Controls;
    public class IndicatorTitleContainer : DockPanel
    {
        /// <summary>
        /// Set once from the constructor; in mini mode the settings, edit and close icons are never
        /// added to the layout.
        /// </summary>
        private readonly bool _isMini;
        /// <summary>
        /// Current shown or hidden state, shared by the toggle click, the MouseLeave handler, the
        /// initial layout and the strategy id handler.
        /// </summary>
        private bool _isVisible;
        private readonly Action<EventType, EventArgs> _notifyHost;
        private readonly DockPanel _datasetPanel = new DockPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0) };
        private readonly DockPanel _indicatorNamePanel = new DockPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0) };
        private Label visiblity;
        private WeldalioIcon _iconHide;
        private WeldalioIcon _iconShow;
        /// <summary>
        /// Only its Count is read, to tell the first added element from the rest.
        /// </summary>
        private readonly List<UIElement> _indicatorDataset;
        private Border MainBorder { get; }

        public IndicatorTitleContainer(string indicatorKey, bool isVisible, bool isMy, bool isMini, bool isEdit, bool isStrategy,
            Action<EventType, EventArgs> notifyHost)
        {
            MainBorder = new Border();
            _indicatorDataset = new List<UIElement>();
            Tag = indicatorKey;
            _isMini = isMini;
            _notifyHost = notifyHost;
            LastChildFill = false;
            // A strategy pack that is not the current strategy starts hidden, whatever value the
            // caller passed.
            if (isStrategy && indicatorKey != CurrentStrategyContext.CurrentStrategyId)
            {
                isVisible = false;
            }
            _isVisible = isVisible;
            MainBorder.BorderThickness = new Thickness(1);
            MainBorder.CornerRadius = new CornerRadius(2);
            DockPanelExtension.AddChild(this, MainBorder);
            CreateFoldableBorder(isMy, isEdit, isStrategy);
            Margin = new Thickness(0, 1, 0, 1);

        }

        private void CreateFoldableBorder(bool isMy, bool isEdit, bool isStrategy)
        {
            // Icon references are kept in fields because the toggle click picks its next state by
            // comparing the label's Content to _iconShow.
            _iconShow = isStrategy ? new WeldalioIcon("DrawingGroup.Strategy.Show", BrushKeys.T4, BrushKeys.T4) : new WeldalioIcon("DrawingGroup.Tool.Show");
            _iconShow.IconStretch = Stretch.None;
            _iconHide = isStrategy ? new WeldalioIcon("DrawingGroup.Strategy.Hide") : new WeldalioIcon("DrawingGroup.Tool.Hidden");
            _iconHide.IconStretch = Stretch.None;
            _iconHide.SetForegroundKey(BrushKeys.C2);
            var iconSet = new WeldalioIcon("DrawingGroup.Tool.Setting") { IconStretch = Stretch.None };
            var iconModify = new WeldalioIcon("DrawingGroup.Tool.Edit") { IconStretch = Stretch.None };
            var iconClose = new WeldalioIcon("DrawingGroup.Tool.Close") { IconStretch = Stretch.None };

            MainBorder.SetBorderBrushKey(BrushKeys.Transparent);
            MainBorder.SetBackgroundKey(BrushKeys.Transparent);
            _datasetPanel.SetBackgroundKey(BrushKeys.Transparent);
            _indicatorNamePanel.SetBackgroundKey(BrushKeys.Transparent);

            var parent = new StackPanel { Orientation = Orientation.Horizontal };
            parent.Children.Add(_indicatorNamePanel);
            parent.Children.Add(_datasetPanel);
            parent.SetBackgroundKey(BrushKeys.Transparent);

            // The show/hide toggle starts visible only for strategy packs; for other packs it
            // appears on hover or while the pack is hidden.
            visiblity = new Label
            {
                Content = _isVisible ? _iconShow : _iconHide,
                Margin = ChartHelpers.DefaultThickness,
                Visibility = isStrategy ? Visibility.Visible : Visibility.Collapsed
            };

            var iconCountainerSet = new Label
            {
                Content = iconSet,
                Margin = ChartHelpers.DefaultThickness
            };
            var iconCountainerModify = new Label
            {
                Content = iconModify,
                Margin = ChartHelpers.DefaultThickness
            };

            var iconCountainerClose = new Label
            {
                Content = iconClose,
                Margin = new Thickness(8, 0, 8, 0)
            };

            var layout = new StackPanel { Orientation = Orientation.Horizontal };

            // Collapsed until the mouse enters the name panel; MouseLeave collapses it again.
            var toolExtPanel = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };
            toolExtPanel.Children.Add(iconCountainerSet);
            toolExtPanel.Children.Add(iconCountainerModify);
            toolExtPanel.Children.Add(iconCountainerClose);
            layout.Children.Add(visiblity);
            if (!_isMini)
            {
                layout.Children.Add(toolExtPanel);
            }
            _indicatorNamePanel.Children.Add(layout);
            // The settings icon shows only when neither isMy nor isEdit is set, and the edit icon
            // only when isEdit is set, so at most one of the two appears.
            iconCountainerSet.Visibility = isMy || isEdit ? Visibility.Collapsed : Visibility.Visible;
            iconCountainerModify.Visibility = isEdit ? Visibility.Visible : Visibility.Collapsed;
            // Each icon click first notifies the host with Tag as the pack key, then records the
            // action through SendActionNew.
            iconCountainerClose.PreviewMouseDown += (sender, e) =>
            {
                _notifyHost(EventType.PackDeleteRequest, new IndicatorInfo { PackKey = Tag.ToString() });
                Sdk.WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "指标工具条", "关闭" });
            };
            iconCountainerSet.PreviewMouseDown += (sender, e) =>
            {
                _notifyHost(EventType.RequestForIndicatorSetting,
                    new IndicatorOpenSettingArgs { IndicatorKey = Tag.ToString() });
                Sdk.WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "指标工具条", "设置" });
            };
            iconCountainerModify.PreviewMouseDown += (sender, e) =>
            {
                _notifyHost(EventType.RequestForIndicatorEdit,
                    new IndicatorOpenSettingArgs { IndicatorKey = Tag.ToString() });
                Sdk.WeldalioBratenor.Current.SendActionNew(25489, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "指标工具条", "编辑" });
            };

            MainBorder.Child = parent;
            _indicatorNamePanel.MouseEnter += (sender, e) =>
            {
                MainBorder.SetBorderBrushKey(BrushKeys.L4);
                // While hovered, the dataset panel gives way to the tool icons and the toggle.
                _datasetPanel.Visibility = Visibility.Collapsed;
                toolExtPanel.Visibility = Visibility.Visible;
                visiblity.Visibility = Visibility.Visible;
            };
            _indicatorNamePanel.MouseLeave += (sender, e) =>
            {
                MainBorder.SetBorderBrushKey(BrushKeys.Transparent);
                _indicatorNamePanel.SetBackgroundKey(BrushKeys.Transparent);
                // A hidden pack keeps the toggle visible and the dataset collapsed. A shown
                // non-strategy pack drops the toggle back out, while a strategy pack keeps it.
                if (!_isVisible)
                {
                    visiblity.Visibility = Visibility.Visible;
                    _datasetPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (!isStrategy)
                    {
                        visiblity.Visibility = Visibility.Collapsed;
                    }
                    _datasetPanel.Visibility = Visibility.Visible;
                }
                toolExtPanel.Visibility = Visibility.Collapsed;
            };

            visiblity.PreviewMouseDown += (sender, e) =>
            {
                // Flips the state by reference comparison: content equal to _iconShow becomes
                // hidden, and anything else becomes shown.
                if (_iconShow == visiblity.Content)
                {
                    visiblity.Content = _iconHide;
                    _isVisible = false;
                }
                else
                {
                    visiblity.Content = _iconShow;
                    _isVisible = true;
                }
                if (isStrategy)
                {
                    // Hiding a strategy writes an empty id, and showing writes this pack's key, so
                    // the shared id names at most one visible strategy.
                    CurrentStrategyContext.CurrentStrategyId = _isVisible ? Tag.ToString() : "";
                }

                // The host gets the new visibility first, then the matching title text colour
                // update.
                _notifyHost(EventType.RequestForPackUpdateVisibility,
                    new IndicatorVisibilityArgs { IndicatorKey = Tag.ToString(), IsVisible = _isVisible });
                _notifyHost(EventType.RequestForPackUpdateTitleTextColor,
                    new IndicatorTitleColorUpdateArgs { IndicatorKey = Tag.ToString(), IsVisible = _isVisible });
                // The action is recorded only on hiding, not on showing.
                if (!_isVisible)
                {
                    Sdk.WeldalioBratenor.Current.SendActionNew(25201, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "指标工具条", "隐藏" });
                }
            };

            // Only strategy packs follow the shared strategy id; the handler is removed on unload
            // and attached again on load.
            if (isStrategy)
            {
                CurrentStrategyContext.StrategyIdChanged += CurrentStrategyContext_StrategyIdChanged;
                // Removing before adding keeps exactly one subscription, even though the
                // constructor already subscribed and Loaded can fire more than once.
                Loaded += (sender, e) =>
                {
                    CurrentStrategyContext.StrategyIdChanged -= CurrentStrategyContext_StrategyIdChanged;
                    CurrentStrategyContext.StrategyIdChanged += CurrentStrategyContext_StrategyIdChanged;
                    // This catches up on an id change missed while unloaded. Since the id differs
                    // from this key, the call always takes the hide branch, so a bar hidden while
                    // unloaded is not shown again here.
                    if (_isVisible && Tag != null && Tag.ToString() != CurrentStrategyContext.CurrentStrategyId)
                    {
                        CurrentStrategyContext_StrategyIdChanged(CurrentStrategyContext.CurrentStrategyId);
                    }
                };
                Unloaded += (sender, e) => CurrentStrategyContext.StrategyIdChanged -= CurrentStrategyContext_StrategyIdChanged;
            }

            // Initial layout, matching what MouseLeave sets for the same state.
            if (!_isVisible)
            {
                _datasetPanel.Visibility = Visibility.Collapsed;
                visiblity.Visibility = Visibility.Visible;

            }
            else
            {
                _datasetPanel.Visibility = Visibility.Visible;
                if (!isStrategy)
                {
                    visiblity.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Runs on each id change for every strategy title bar that is not unloaded, and on load
        /// for an id change missed while unloaded. The early return skips bars that have no pack
        /// key.
        /// </summary>
        private void CurrentStrategyContext_StrategyIdChanged(string id)
        {
            if (Tag == null)
            {
                return;
            }
            var indicator = Tag.ToString();
            // A mismatched id hides the pack and also asks the host to clean up its drawing. A
            // matching id only shows it: the dataset panel is left as it is, and the next
            // MouseLeave makes it visible.
            if (indicator != id)
            {
                visiblity.Content = _iconHide;
                _isVisible = false;
                _datasetPanel.Visibility = Visibility.Collapsed;
                _notifyHost(EventType.RequestForPackUpdateVisibility,
                    new IndicatorVisibilityArgs { IndicatorKey = indicator, IsVisible = false });
                _notifyHost(EventType.RequestForPackUpdateTitleTextColor,
                    new IndicatorTitleColorUpdateArgs { IndicatorKey = indicator, IsVisible = false });
                _notifyHost(EventType.CleanupDrawing,
                    new IndicatorCleanupArgs { IndicatorKey = indicator });

            }
            else
            {
                visiblity.Content = _iconShow;
                _isVisible = true;
                _notifyHost(EventType.RequestForPackUpdateVisibility,
                    new IndicatorVisibilityArgs { IndicatorKey = indicator, IsVisible = true });
                _notifyHost(EventType.RequestForPackUpdateTitleTextColor,
                    new IndicatorTitleColorUpdateArgs { IndicatorKey = indicator, IsVisible = true });
            }
        }

        /// <summary>
        /// The first element goes to index 0 of the name panel, ahead of the icon row. For example,
        /// adding A, B and C puts A in the name area, and B and C in the dataset panel that hover
        /// and hiding collapse.
        /// </summary>
        public void AddChildren(UIElement element)
        {
            if (_indicatorDataset.Count == 0)
            {
                _indicatorNamePanel.Children.Insert(0, element);
            }
            else
            {
                _datasetPanel.Children.Add(element);
            }

            _indicatorDataset.Add(element);
        }
    }
}
