/*
 * Lists plugin entries and tells a click from a drag using mouse handlers. A press records the
 * item under the pointer, a release on it invokes DoClickPlugin, and leaving the box with the
 * button still held invokes DoDragPlugin. ItemsSource is set from PluginInfos on Loaded and
 * cleared on Unloaded, so the list must be assigned before the control loads. The other classes
 * serve its templates: a selector choosing a combine-panel or single-icon template, and converters
 * for icon source, visibility from a plugin list, and selection brushes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using WrapPanel = System.Windows.Controls.WrapPanel;
using System.Windows.Media;
using System.Text.Json;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Plugin.Interface;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class AppStoreWidgetBox : ItemsControl
    {
        /// <summary>
        /// Loaded and Unloaded are the only places where ItemsSource changes.
        /// </summary>
        public AppStoreWidgetBox()
        {
            Loaded += CustomPageWidgetBoxLoaded;
            Unloaded += CustomPageWidgetBoxUnloaded;
            InitializeComponent();
        }
        /// <summary>
        /// Read only when the control loads, so replacing the list later has no effect until the
        /// next load.
        /// </summary>
        public List<CustomPluginInfo> PluginInfos { get; set; }

        #region DependencyProperty
        /// <summary>
        /// Each registration has a change callback that copies the new value into the plain CLR
        /// property of the same name, which the mouse handlers then invoke.
        /// </summary>
        public static readonly DependencyProperty DoDragPluginProperty =
                        DependencyProperty.Register("DoDragPlugin",
            typeof(Action<CustomPluginInfo>), typeof(AppStoreWidgetBox), new PropertyMetadata(null,
            OnDragPluginActionChanged));

        /// <summary>
        /// Registered under the name "DoClickPlugin", matching the CLR property its callback
        /// writes.
        /// </summary>
        public static readonly DependencyProperty OnClickPluginProperty =
                DependencyProperty.Register("DoClickPlugin",
            typeof(Action<CustomPluginInfo>), typeof(AppStoreWidgetBox), new PropertyMetadata(null,
            OnClickPluginActionChanged));
        private static void OnDragPluginActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AppStoreWidgetBox)!.DoDragPlugin = e.NewValue as Action<CustomPluginInfo>;
        }

        private static void OnClickPluginActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AppStoreWidgetBox)!.DoClickPlugin = e.NewValue as Action<CustomPluginInfo>;
        }

        /// <summary>
        /// Assigning these directly skips the dependency properties, and the handlers read only
        /// these.
        /// </summary>
        public Action<CustomPluginInfo>? DoDragPlugin { get; set; }
        public Action<CustomPluginInfo>? DoClickPlugin { get; set; }
        #endregion

        private void CustomPageWidgetBoxUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing on unload and rebinding on load means each load rebuilds the items from the
            // current PluginInfos.
            ItemsSource = null;
        }

        private void CustomPageWidgetBoxLoaded(object sender, RoutedEventArgs e)
        {
            ItemsSource = PluginInfos;
        }

        /// <summary>
        /// These two fields carry a press from WidgetMouseLeftButtonDown to whichever comes first:
        /// a release, a leave, or a move with the button up.
        /// </summary>
        private bool _isMouseDown = false;
        private CustomPluginInfo? _currentPluginInfo;

        private void WidgetMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The item comes from the pressed element's DataContext. If it is not a
            // CustomPluginInfo, it is null, and neither callback fires.
            _currentPluginInfo = (sender as FrameworkElement)?.DataContext as CustomPluginInfo;
            _isMouseDown = true;
        }

        private void WidgetMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _currentPluginInfo = null; //避免在释放鼠标之前光标不小心移动到其他地方导致释放事件不在控件上触发
                _isMouseDown = false;
            }
            base.OnMouseMove(e);
        }

        private void WidgetMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click counts only when the press also started on an item of this control.
            if (_isMouseDown && _currentPluginInfo != null)
            {
                DoClickPlugin?.Invoke(_currentPluginInfo);
            }
            _isMouseDown = false;
            _currentPluginInfo = null;
        }

        private void WidgetBoxMouseLeave(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && _currentPluginInfo != null)
            {
                // The flag is cleared before invoking, so one press starts at most one drag.
                _isMouseDown = false;
                DoDragPlugin?.Invoke(_currentPluginInfo);
            }
            else
            {
                _isMouseDown = false;
            }
        }
    }

    /// <summary>
    /// Data for one tile. IsCombinePanel drives IconTemplateSelector, and the icon size defaults to
    /// 64 by 48.
    /// </summary>
    public class CustomPluginInfo
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsCombinePanel { get; set; }
        /// <summary>
        /// Starts empty, which PluginInfoToVisibilityConverter treats the same as a missing list.
        /// </summary>
        public List<IPluginInfo> PluginInfo { get; set; } = new List<IPluginInfo>();
        public string DisplayName { get; set; }

        /// <summary>
        /// 内部名字，用于添加到工作区中，使得添加的控件类型和URL链接到一起。
        /// 插件：DllName；系统控件内部名字。
        /// </summary>
        public string InternalName { get; set; }
        public string KeyShortCut { get; set; }
        public double IconWidth { get; set; } = 64;
        public double IconHeight { get; set; } = 48;
    }

    public class IconTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SingleIconTemplate { get; set; }
        public DataTemplate CombinePanelTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CustomPluginInfo pluginInfo)
            {
                // Combine panels get their own template, and everything else uses the single-icon
                // one.
                return pluginInfo.IsCombinePanel ? CombinePanelTemplate : SingleIconTemplate;
            }

            return SingleIconTemplate; // 默认使用普通图标模板
        }
    }

    public class AppStoreWidgetBoxImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is WeldalioIconConst weldalioImage)
            {
                // Unwraps a WeldalioIconConst to its Source, and any other value passes through
                // unchanged.
                return weldalioImage.Source;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    public class PluginInfoToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With the parameter "Inverted" the results swap, so a non-empty list collapses and an
            // empty list, null or non-list shows.
            bool inverted = parameter?.ToString() == "Inverted";
            if (value is List<IPluginInfo> list && list.Count > 0)
            {
                return !inverted ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            else
            {
                return inverted ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }

    public class AppStoreWidgetBoxBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The pattern matches only a boxed true. False, null and non-bool values take the else
            // branch.
            if (value is bool isClicked and true)
            {
                // The parameter selects "Border" or "Text". Any other parameter falls through to
                // Transparent at the end.
                if (parameter?.ToString() == "Border")
                {
                    return Theme.Brushes[BrushKeys.Blue6];
                }
                else if (parameter?.ToString() == "Text")
                {
                    return Theme.Brushes[BrushKeys.Blue6];
                }
            }
            else
            {
                if (parameter?.ToString() == "Border")
                {
                    return System.Windows.Media.Brushes.Transparent;
                }
                else if (parameter?.ToString() == "Text")
                {
                    return Theme.Brushes[BrushKeys.Gray8];
                }
            }
            return System.Windows.Media.Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
