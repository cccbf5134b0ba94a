/*
 * Exposes a table mapping each global hotkey to the handler that receives its key event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Weldalio.Interface;

namespace Weldalio.Sdk
{
    public interface IHotKeyboardGlobal
    {
        Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get; set; }
    }
}
