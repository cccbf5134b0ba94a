/*
 * A ContextMenu that implements IHotKeyboardGlobal with a hotkey-to-handler table, empty at first,
 * and that takes the implicit ContextMenu style through a dynamic resource reference, so the style
 * follows changes to the resources.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    public class ContextMenuHotKeyControl : ContextMenu, IHotKeyboardGlobal
    {
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get; set; } = new Dictionary<HotkeyEnum, Action<object, KeyEventArgs>>();

        public ContextMenuHotKeyControl() : base()
        {
            SetResourceReference(StyleProperty, typeof(ContextMenu));
        }
    }
}
