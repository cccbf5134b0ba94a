using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The names under which keys are written into a hotkey value ("Ctrl+" + name). The settings
    /// screen records a pressed key with the same names that HotKeyManager matches it by; keys not
    /// listed here (letters, F1 to F12) take the name KeyConverter gives them.
    /// </summary>
    public static class HotKeyDictionaries
    {
        /// <summary>
        /// Keys that may be a hotkey on their own, without Ctrl or Alt.
        /// </summary>
        public static readonly Dictionary<Key, string> CanOwnInputKeysDic = new Dictionary<Key, string>
        {
            { Key.Escape, "Esc" },
            { Key.Enter, "Enter" },
            { Key.Tab, "Tab" },
            { Key.Insert, "Insert" },
            { Key.Delete, "Delete" },
            { Key.Home, "Home" },
            { Key.End, "End" },
            { Key.PageUp, "PageUp" },
            { Key.PageDown, "PageDown" },
            { Key.Up, "Up" },
            { Key.Down, "Down" },
            { Key.Left, "Left" },
            { Key.Right, "Right" },
        };

        /// <summary>
        /// Keys that type text, so they only make a hotkey with Ctrl or Alt held.
        /// </summary>
        public static readonly Dictionary<Key, string> CanNotOwnInputKeysDic = new Dictionary<Key, string>
        {
            { Key.Space, "Space" },
            { Key.Back, "Backspace" },
            { Key.OemComma, "," },
            { Key.OemPeriod, "." },
            { Key.OemMinus, "-" },
            { Key.OemPlus, "=" },
            { Key.OemQuestion, "/" },
            { Key.OemSemicolon, ";" },
            { Key.OemQuotes, "'" },
            { Key.OemOpenBrackets, "[" },
            { Key.OemCloseBrackets, "]" },
            { Key.OemPipe, "\\" },
            { Key.OemTilde, "`" },
            { Key.NumPad0, "0" },
            { Key.NumPad1, "1" },
            { Key.NumPad2, "2" },
            { Key.NumPad3, "3" },
            { Key.NumPad4, "4" },
            { Key.NumPad5, "5" },
            { Key.NumPad6, "6" },
            { Key.NumPad7, "7" },
            { Key.NumPad8, "8" },
            { Key.NumPad9, "9" },
            { Key.D0, "0" },
            { Key.D1, "1" },
            { Key.D2, "2" },
            { Key.D3, "3" },
            { Key.D4, "4" },
            { Key.D5, "5" },
            { Key.D6, "6" },
            { Key.D7, "7" },
            { Key.D8, "8" },
            { Key.D9, "9" },
        };

        /// <summary>
        /// Every listed key with its name, for turning a pressed key into the text of a hotkey value.
        /// </summary>
        public static readonly Dictionary<Key, string> KeyAndStringConvertDic =
            CanOwnInputKeysDic.Concat(CanNotOwnInputKeysDic).ToDictionary(kv => kv.Key, kv => kv.Value);

        /// <summary>
        /// The Windows virtual-key codes of the named keys that are not plain letters or digits,
        /// used to test whether another program has registered a combination; a name may stand
        /// for more than one code (the digit row and the number pad).
        /// </summary>
        public static readonly Dictionary<int, string> InpuKeyForRegisterDic =
            KeyAndStringConvertDic.ToDictionary(kv => KeyInterop.VirtualKeyFromKey(kv.Key), kv => kv.Value)
                .Concat(Enumerable.Range(1, 12).ToDictionary(i => KeyInterop.VirtualKeyFromKey(Key.F1 + i - 1), i => "F" + i))
                .ToDictionary(kv => kv.Key, kv => kv.Value);
    }
}
