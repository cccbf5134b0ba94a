/*
 * Shows a list of plugins and turns a press on one item into either a click or a drag. Pressing
 * the left button on an item's Border records that item's IPluginInfo and sets a pressed flag.
 * Releasing the button inside the box with the flag still set reports a click through
 * DoClickPlugin. Leaving the box with the flag still set reports a drag through DoDragPlugin.
 * Moving the mouse with the button up clears the state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Action = System.Action;
using Weldalio.Plugin.Interface;
using System.Windows.Input;
using static Weldalio.UI.Theme;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// AppStoreWidgetBox.xaml 的交互逻辑
    /// </summary>
    public partial class AppStoreWidgetBox : ItemsControl
    {
        /// <summary>
        /// Set on button down and cleared on button up, on a move without the button, or when the
        /// mouse leaves the box; it decides whether a click or a drag is reported.
        /// </summary>
        private bool _isMouseDown = false;
        IPluginInfo _currentPluginInfo;
        /// <summary>
        /// This list becomes ItemsSource only on Loaded, so it must be assigned before the control
        /// loads.
        /// </summary>
        public List<IPluginInfo> PluginInfos { get; set; }

        /// <summary>
        /// Both callbacks are invoked without a null check, so they must be assigned before the
        /// user can press and release or drag.
        /// </summary>
        public Action<IPluginInfo> DoDragPlugin { get; set; }
        public Action<IPluginInfo> DoClickPlugin { get; set; }

        public AppStoreWidgetBox()
        {
            this.Loaded += CustomPageWidgetBoxLoaded;
            this.Unloaded += CustomPageWidgetBoxUnloaded;
            InitializeComponent();

        }

        private void CustomPageWidgetBoxUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing ItemsSource on unload lets the next Loaded rebind whatever PluginInfos
            // holds at that time.
            this.ItemsSource = null;
        }

        private void CustomPageWidgetBoxLoaded(object sender, RoutedEventArgs e)
        {
            this.ItemsSource = PluginInfos;
        }

        void WidgetMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The item is taken from the DataContext of the Border that raised the event, so the
            // handler assumes its sender is a Border.
            _currentPluginInfo = (sender as Border).DataContext as IPluginInfo;
            _isMouseDown = true;
        }

        void WidgetMouseMove(object sender, MouseEventArgs e)
        {
            // A move with the button already up means the press ended outside this box's button-up
            // handling, so the pending press is dropped.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _currentPluginInfo = null;
                _isMouseDown = false;
            }
            base.OnMouseMove(e);
        }

        void WidgetMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isMouseDown)
            {
                DoClickPlugin(_currentPluginInfo);
            }
            _isMouseDown = false;
            _currentPluginInfo = null;
        }

        void WidgetBoxMouseLeave(object sender, MouseEventArgs e)
        {
            if (_isMouseDown)
            {
                _isMouseDown = false;
                // Only the flag is cleared here; the recorded plugin stays until the next button
                // down or button up.
                DoDragPlugin(_currentPluginInfo);
            }
        }
    }
}
