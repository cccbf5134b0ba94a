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
        public static readonly Dictionary<int, string> InpuKeyForRegisterDic = new Dictionary<int, string>
        {
            { 0x1B, "Esc" }, { 0x0D, "Enter" }, { 0x09, "Tab" }, { 0x2D, "Insert" }, { 0x2E, "Delete" },
            { 0x24, "Home" }, { 0x23, "End" }, { 0x21, "PageUp" }, { 0x22, "PageDown" },
            { 0x26, "Up" }, { 0x28, "Down" }, { 0x25, "Left" }, { 0x27, "Right" },
            { 0x20, "Space" }, { 0x08, "Backspace" },
            { 0xBC, "," }, { 0xBE, "." }, { 0xBD, "-" }, { 0xBB, "=" }, { 0xBF, "/" }, { 0xBA, ";" },
            { 0xDE, "'" }, { 0xDB, "[" }, { 0xDD, "]" }, { 0xDC, "\\" }, { 0xC0, "`" },
            { 0x30, "0" }, { 0x31, "1" }, { 0x32, "2" }, { 0x33, "3" }, { 0x34, "4" },
            { 0x35, "5" }, { 0x36, "6" }, { 0x37, "7" }, { 0x38, "8" }, { 0x39, "9" },
            { 0x60, "0" }, { 0x61, "1" }, { 0x62, "2" }, { 0x63, "3" }, { 0x64, "4" },
            { 0x65, "5" }, { 0x66, "6" }, { 0x67, "7" }, { 0x68, "8" }, { 0x69, "9" },
            { 0x70, "F1" }, { 0x71, "F2" }, { 0x72, "F3" }, { 0x73, "F4" }, { 0x74, "F5" }, { 0x75, "F6" },
            { 0x76, "F7" }, { 0x77, "F8" }, { 0x78, "F9" }, { 0x79, "F10" }, { 0x7A, "F11" }, { 0x7B, "F12" },
        };
    }
}
