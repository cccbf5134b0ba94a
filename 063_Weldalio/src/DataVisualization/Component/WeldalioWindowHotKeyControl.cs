/*
 * Builds a window whose hotkey table is filled at construction by a routing helper, and which uses
 * the base window's style.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Weldalio.Interface;

namespace Weldalio.DataVisualization.Component {
    public class WeldalioWindowHotKeyControl : WeldalioWindow, IHotKeyboardGlobal {
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        public WeldalioWindowHotKeyControl(bool is_need_resize_border = false, bool need_aero = false)
            : base(is_need_resize_border, need_aero)
        {
            // The lambda reads PreviewKeyDownAction each time it runs, so an action assigned after
            // construction is still seen.
            HotKeyGlobalHandleDic = Weldalio.CompositeControl.HotKeyActions.Route(() => PreviewKeyDownAction);
            // Implicit styles match only their exact type, so this derived window points to the
            // style keyed by the base type.
            this.SetResourceReference(WeldalioWindow.StyleProperty, typeof(WeldalioWindow));
        }
    }
}
