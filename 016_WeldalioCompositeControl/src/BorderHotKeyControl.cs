/*
 * A Border that implements IHotKeyboardGlobal by carrying a hotkey-to-handler table, empty at
 * first, and that takes the app's implicit Border style through a dynamic resource reference, so
 * the style follows theme swaps.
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
    public class BorderHotKeyControl : Border, IHotKeyboardGlobal
    {
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get; set; } = new Dictionary<HotkeyEnum, Action<object, KeyEventArgs>>();

        public BorderHotKeyControl() : base()
        {
            SetResourceReference(StyleProperty, typeof(Border));
        }
    }
}
