using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Weldalio.CompositeControl;
using Weldalio.Interface;
using Weldalio.Sdk;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A window that takes part in the global hotkeys, as UserControlHotKeyControl does for
    /// controls: the key-event filter (DisablableKeyEvents) finds it as an IHotKeyboardGlobal and
    /// hands every command to its PreviewKeyDownAction, unless a derived window sets its own table.
    /// </summary>
    public class HotKeyWindow : Window, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;

        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
    }
}
