using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Weldalio.Interface;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The hotkey dispatcher (HotKeyRegister) looks a control's handler up in its
    /// HotKeyGlobalHandleDic by command. Controls that take their keys through a
    /// PreviewKeyDownAction get a table that hands every command to that action.
    /// </summary>
    public static class HotKeyActions
    {
        public static Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> Route(Func<Action<HotkeyEnum, object, KeyEventArgs>> action)
        {
            return Enum.GetValues(typeof(HotkeyEnum)).Cast<HotkeyEnum>().Distinct()
                .ToDictionary(hotkey => hotkey, hotkey => (Action<object, KeyEventArgs>)((sender, e) => action()?.Invoke(hotkey, sender, e)));
        }
    }
}
