/*
 * Serves as a base UserControl that takes the UserControl style and exposes the hotkey hooks of
 * IHotKeyboardGlobal for derived containers.
 */
using Flight.Base;
using Weldalio.Interface;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{

    /// <summary>
    /// 统一管理父容器类的快捷键操作&提供接入点
    /// </summary>
    public class UserControlHotKeyControl : UserControl, IHotKeyboardGlobal
    {
        public UserControlHotKeyControl()
        {
            // Applies the implicit UserControl style, which would not otherwise reach this
            // subclass.
            this.SetResourceReference(StyleProperty, typeof(UserControl));
        }
        #region HotKeyboardGlobal

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// Built lazily on first read by HotKeyActions.Route. The lambda returns
        /// PreviewKeyDownAction as it is when the lambda runs, not as it was when the dictionary
        /// was built. Assigning null makes the next read build the dictionary again.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        #endregion
    }
}
