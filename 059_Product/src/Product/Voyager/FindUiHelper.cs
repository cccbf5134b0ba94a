/*
 * Locates controls in the WPF main window and either describes them or clicks them. The Find
 * methods return a WeldalioFeature with a name, an optional tag and a screen-center point rounded
 * to one decimal. The Click methods pass the matching element to ButtonClickService. Page tags
 * come from LayoutAnalyzer navigate info. Period tags and transparent buttons are found by walking
 * the visual tree of Application.Current.MainWindow. Indicator lookups first go through
 * FindIndicatorScalable to reach a main or secondary panel. All members are static and keep no
 * state, but they read live WPF elements, which WPF allows only on the thread that owns them.
 */
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Product.Voyager
{
    /// <summary>
    /// UI finder lib.
    /// All the locating is based on the visual tree of the main window.
    /// </summary>
    public class FindUiHelper
    {
#region Tag navigate
        /// <summary>
        /// Find Weldalio tag by name or tag.
        /// </summary>
        /// <param name="tagName">the weldalio xml tag string.</param>
        /// <returns>WeldalioFeature</returns>
        public static WeldalioFeature FindPageTag(string tagName)
        {
            // A null or empty name returns null before the navigate info is queried at all.
            if (String.IsNullOrEmpty(tagName))
            {
                return null;
            }

            // Items are checked in the order LayoutAnalyzer returns them, and the first match
            // wins.
            var features = LayoutAnalyzer.GetFirstNavigateInfo();
            foreach (var item in features)
            {
                // Either property can match, so if one item's Name and another item's Tag both
                // equal tagName, whichever comes first is returned.
                if (item.Name == tagName || item.Tag == tagName)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Find the second page tag.
        /// </summary>
        /// <param name="tagName">the weldalio xml tag string.</param>
        /// <returns>WeldalioFeature</returns>
        public static WeldalioFeature FindSecondPageTag(string tagName)
        {
            if (String.IsNullOrEmpty(tagName))
            {
                return null;
            }

            // This mirrors FindPageTag but searches the second-level navigate info instead of the
            // first.
            var features = LayoutAnalyzer.GetSecondNavigateInfo();
            foreach (var item in features)
            {
                if (item.Name == tagName || item.Tag == tagName)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Find the period tag.
        /// </summary>
        /// <param name="periodName">the period name.</param>
        /// <returns>WeldalioFeature</returns>
        public static WeldalioFeature FindPeriodTag(string periodName)
        {
            if (String.IsNullOrEmpty(periodName))
            {
                return null;
            }

            // GetAllPeriodTags returns every WeldalioTag in the window, so IsMatchingPeriodTag
            // alone decides which one is a period tag.
            var periodTags = GetAllPeriodTags();
            foreach (var tag in periodTags)
            {
                if (IsMatchingPeriodTag(tag, periodName))
                {
                    // The coordinates are read at the moment of the call, so the feature reflects
                    // the layout at that time.
                    return CreateFeatureFromTag(tag);
                }
            }
            return null;
        }
#endregion Tag navigate

#region Period tag
        /// <summary>
        /// Click the period tag.
        /// </summary>
        /// <param name="periodName">the period name.</param>
        public static bool ClickPeriodTag(string periodName)
        {
            if (String.IsNullOrEmpty(periodName))
            {
                return false;
            }

            var periodTags = GetAllPeriodTags();
            foreach (var tag in periodTags)
            {
                // Only the first matching tag is clicked; any later tags with the same content or
                // period key are ignored.
                if (IsMatchingPeriodTag(tag, periodName))
                {
                    LoggerAi.Info($"ClickPeriodTag 找到周期标签: {periodName}, 类型: {tag.GetType().Name}");
                    ButtonClickService.TriggerElementClick(tag, false);
                    // True means a click was triggered for a matching tag, not that the period
                    // actually changed.
                    return true;
                }
            }
            LoggerAi.Info($"ClickPeriodTag 未找到周期标签: {periodName}");
            return false;
        }

        /// <summary>
        /// Get all period tags from the main window.
        /// </summary>
        /// <returns>list of period tag elements</returns>
        public static List<WeldalioTag> GetAllPeriodTags()
        {
            // With no current application or no main window, an empty list is returned rather than
            // null, so callers can enumerate the result without a null check.
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return new List<WeldalioTag>();
            }

            // Collects every WeldalioTag in the main window, not only period tags; the period filter
            // is applied later by IsMatchingPeriodTag.
            var tags = VirtualTreeHelpers.FindVisualChildren<WeldalioTag>(mainWindow);
            // The sequence is copied into a list so the visual tree is walked once and callers can
            // enumerate the result repeatedly.
            var result = new List<WeldalioTag>();
            foreach (var tag in tags)
            {
                result.Add(tag);
            }
            return result;
        }
#endregion Period tag

#region Index
        /// <summary>
        /// Find the scalable panel.
        /// </summary>
        /// <param name="isMain">the flag of main index panel.</param>
        /// <returns>IndicatorScalableItemPanel</returns>
        public static IndicatorScalableItemPanel FindIndicatorScalable(bool isMain)
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return null;
            }

            // The first visible control in traversal order is used, and hidden instances are
            // skipped; with none visible, the method returns null.
            var panels = LayoutAnalyzer.FindVisualChildren<IndicatorScalableControl>(mainWindow);
            IndicatorScalableControl visiblePanel = null;
            foreach (var panel in panels)
            {
                if (panel.IsVisible)
                {
                    visiblePanel = panel;
                    break;
                }
            }
            if (visiblePanel == null)
            {
                return null;
            }
            return visiblePanel.GetIndexPanel(isMain);
        }

        /// <summary>
        /// Find the index toggle button.
        /// </summary>
        /// <param name="indexName">the index name.</param>
        /// <param name="isMain">whether is main panel.</param>
        /// <param name="isClose">whether is close toggle.</param>
        /// <returns>WeldalioFeature</returns>
        public static WeldalioFeature FindIndexToggleButton(string indexName, bool isMain, bool isClose = false)
        {
            if (String.IsNullOrEmpty(indexName))
            {
                return null;
            }

            var scalablePanel = FindIndicatorScalable(isMain);
            if (scalablePanel == null)
            {
                return null;
            }

            // Visible buttons already shown in the panel are tried first.
            var result = FindToggleButtonInPanel(scalablePanel, indexName, isClose);
            if (result != null)
            {
                return result;
            }

            // As a fallback, TryToggleFromMenu directly sets the state of the matching menu's
            // toggle button, so this Find call can change the UI. It still returns null even when
            // the menu toggle succeeded.
            TryToggleFromMenu(scalablePanel, indexName, isClose);
            return null;
        }

        /// <summary>
        /// Click the index tag.
        /// </summary>
        /// <param name="indexName">the index name.</param>
        /// <param name="isMain">whether is main panel.</param>
        /// <param name="isClose">whether is close toggle.</param>
        public static bool ClickIndexToggleButton(string indexName, bool isMain, bool isClose = false)
        {
            if (String.IsNullOrEmpty(indexName))
            {
                return false;
            }

            var scalablePanel = FindIndicatorScalable(isMain);
            if (scalablePanel == null)
            {
                return false;
            }

            // The filtering here matches FindToggleButtonInPanel, but the check state is handled
            // differently, and there is no menu fallback.
            var buttons = LayoutAnalyzer.FindVisualChildren<WeldalioTextToggleButton>(scalablePanel);
            foreach (var button in buttons)
            {
                // Collapsed or zero-size buttons have no area that can be clicked, so they are
                // skipped.
                if (!button.IsVisible || button.ActualWidth <= 0 || button.ActualHeight <= 0)
                {
                    continue;
                }

                // A name is read only when Content is a TextBlock; any other content gives null,
                // which never equals the non-empty indexName.
                var name = (button.Content as System.Windows.Controls.TextBlock)?.Text;
                if (name != indexName)
                {
                    continue;
                }

                // IsChecked is a bool?, so null counts as not checked here. For example, with
                // isClose true and IsChecked null, the method returns true without clicking.
                if (isClose && button.IsChecked != true)
                {
                    LoggerAi.Info($"ClickIndexToggleButton {indexName} 未选中，无需关闭");
                    return true;
                }
                // A button that is already checked is not clicked again. True therefore means the
                // button is either already in the requested state or has just been clicked.
                if (!isClose && button.IsChecked == true)
                {
                    LoggerAi.Info($"ClickIndexToggleButton {indexName} 已选中，无需打开");
                    return true;
                }

                LoggerAi.Info($"ClickIndexToggleButton 点击指标按钮: {indexName}, isClose={isClose}");
                // Unlike ClickPeriodTag, this forwards isClose as the second argument of
                // TriggerElementClick.
                ButtonClickService.TriggerElementClick(button, isClose);
                return true;
            }
            LoggerAi.Info($"ClickIndexToggleButton 未找到指标按钮: {indexName}");
            return false;
        }

        /// <summary>
        /// Toggle index from the menu.
        /// </summary>
        /// <param name="indexName">the index name.</param>
        /// <param name="isMain">whether is main panel.</param>
        /// <param name="isClose">whether is close toggle.</param>
        public static bool ToggleIndexFromMenu(string indexName, bool isMain, bool isClose = false)
        {
            var scalablePanel = FindIndicatorScalable(isMain);
            // Short-circuit evaluation returns false without touching the menu when no visible
            // panel exists. indexName is passed on without the empty check the other entry points
            // make.
            return scalablePanel != null && TryToggleFromMenu(scalablePanel, indexName, isClose);
        }

        /// <summary>
        /// Find the transparent index button by its content and return the WeldalioFeature.
        /// </summary>
        /// <param name="indexName">the index name.</param>
        /// <param name="isClose">whether is close toggle.</param>
        /// <returns>WeldalioFeature</returns>
        public static WeldalioFeature FindIndexTransButton(string indexName, bool isClose = false)
        {
            if (String.IsNullOrEmpty(indexName))
            {
                return null;
            }

            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return null;
            }

            // The search covers the whole main window, not only an indicator panel.
            var buttons = LayoutAnalyzer.FindVisualChildren<TransparentButton>(mainWindow);
            foreach (var button in buttons)
            {
                if (!button.IsVisible || button.ActualWidth <= 0 || button.ActualHeight <= 0)
                {
                    continue;
                }

                // Matching uses Content.ToString(), so string content is compared by its text and
                // other content by its ToString result.
                if (button.Content?.ToString() != indexName)
                {
                    continue;
                }

                // The center is rounded to one decimal, so a center of 412.36 becomes 412.4.
                var point = LayoutAnalyzer.GetScreenCenter(button);
                // Unlike the other features, Tag is not set here, so it keeps its default value.
                return new WeldalioFeature
                {
                    Name = indexName,
                    Parent = "client",
                    X = Math.Round(point.X, 1),
                    Y = Math.Round(point.Y, 1),
                    Children = new List<WeldalioFeature>()
                };
            }
            return null;
        }

        /// <summary>
        /// Click the transparent button.
        /// </summary>
        /// <param name="indexName">the index name.</param>
        /// <param name="isClose">whether is close toggle.</param>
        public static bool ClickIndexTransButton(string indexName, bool isClose = false)
        {
            if (String.IsNullOrEmpty(indexName))
            {
                return false;
            }

            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return false;
            }

            var buttons = LayoutAnalyzer.FindVisualChildren<TransparentButton>(mainWindow);
            foreach (var button in buttons)
            {
                if (!button.IsVisible || button.ActualWidth <= 0 || button.ActualHeight <= 0)
                {
                    continue;
                }

                if (button.Content?.ToString() != indexName)
                {
                    continue;
                }

                LoggerAi.Info($"ClickIndexTransButton 找到按钮: {indexName}, 类型: {button.GetType().Name}");
                // isClose is forwarded to the click service; no check of the button state is made
                // before clicking.
                ButtonClickService.TriggerElementClick(button, isClose);
                return true;
            }
            LoggerAi.Info($"ClickIndexTransButton 未找到按钮: {indexName}");
            return false;
        }
#endregion Index

#region Private Helper Methods
        /// <summary>
        /// Find matching period tag.
        /// </summary>
        private static bool IsMatchingPeriodTag(WeldalioTag tag, string periodName)
        {
            // The displayed content is compared first, so a visible label such as the period's
            // text matches directly.
            if (tag.Content?.ToString() == periodName)
            {
                return true;
            }

            // Tags whose Tag is not a QuotationBarCommandInfo give null here and can match only
            // through their content.
            var commandInfo = tag.Tag as QuotationBarCommandInfo;
            if (commandInfo != null && commandInfo.period.Key == periodName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create feature from tag.
        /// </summary>
        private static WeldalioFeature CreateFeatureFromTag(WeldalioTag tag)
        {
            var point = LayoutAnalyzer.GetScreenCenter(tag);
            // Underscores in the element name become dots, so a name a_b_c gives a.b.c. A null
            // Name gives an empty string.
            var tagName = tag.Name?.Replace("_", ".") ?? string.Empty;
            // The feature is named by the content text, so when the match came through the command
            // info's period key, Name can differ from the periodName that was asked for.
            var periodName = tag.Content?.ToString();
            return new WeldalioFeature
            {
                Name = periodName,
                Parent = "client",
                X = Math.Round(point.X, 1),
                Y = Math.Round(point.Y, 1),
                Children = new List<WeldalioFeature>(),
                Tag = tagName
            };
        }

        /// <summary>
        /// Find toggle button in scalable panel.
        /// </summary>
        private static WeldalioFeature FindToggleButtonInPanel(IndicatorScalableItemPanel panel, string indexName, bool isClose)
        {
            var buttons = LayoutAnalyzer.FindVisualChildren<WeldalioTextToggleButton>(panel);
            foreach (var button in buttons)
            {
                if (!button.IsVisible || button.ActualWidth <= 0 || button.ActualHeight <= 0)
                {
                    continue;
                }

                var name = (button.Content as System.Windows.Controls.TextBlock)?.Text;
                if (name != indexName)
                {
                    continue;
                }

                // Only IsChecked == false is skipped when closing, so a null (indeterminate)
                // button is still returned here, whereas ClickIndexToggleButton treats null as
                // unchecked.
                if (isClose && button.IsChecked == false)
                {
                    continue;
                }

                var point = LayoutAnalyzer.GetScreenCenter(button);
                // The feature's Tag is derived from the button's element name with the same
                // underscore-to-dot mapping as CreateFeatureFromTag.
                var tagName = button.Name?.Replace("_", ".") ?? string.Empty;
                return new WeldalioFeature
                {
                    Name = name,
                    Parent = "client",
                    X = Math.Round(point.X, 1),
                    Y = Math.Round(point.Y, 1),
                    Children = new List<WeldalioFeature>(),
                    Tag = tagName
                };
            }
            return null;
        }

        /// <summary>
        /// Try toggle from menu.
        /// </summary>
        private static bool TryToggleFromMenu(IndicatorScalableItemPanel panel, string indexName, bool isClose)
        {
            // A panel without an IndexMenu, or a menu without items, yields false.
            var items = panel.IndexMenu?.Items;
            if (items == null)
            {
                return false;
            }

            foreach (var item in items)
            {
                var menuItem = item as System.Windows.Controls.MenuItem;
                // Entries that are not MenuItems, such as separators or other content, are
                // skipped, and a match requires the Header's string form to equal indexName.
                if (menuItem == null || menuItem.Header?.ToString() != indexName)
                {
                    continue;
                }

                // The toggle button is expected in the menu item's Tag. If it holds something
                // else, the loop continues to later items with the same header.
                var toggleButton = menuItem.Tag as System.Windows.Controls.Primitives.ToggleButton;
                if (toggleButton != null)
                {
                    // Setting IsChecked changes the state directly, which in WPF raises Checked or
                    // Unchecked but not the button's Click event.
                    toggleButton.IsChecked = !isClose;
                    // True is returned even if the toggle was already in the requested state.
                    return true;
                }
            }
            return false;
        }
#endregion Private Helper Methods
    }
}
