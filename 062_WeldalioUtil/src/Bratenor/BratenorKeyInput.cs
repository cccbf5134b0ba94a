/*
 * Describes one keystroke as a key plus Ctrl, Shift and Alt flags, with NoneKey standing for no
 * key at all.
 */
using System.Windows.Input;

namespace Weldalio.Util.Bratenor
{

    public class BratenorKeyInput
    {
        public bool Ctrl_press { get; set; }
        public bool Shift_press { get; set; }
        public bool Alt_press { get; set; }
        public Key Key_value { get; set; }

        /// <summary>
        /// One instance is created once and returned on every read, so changing its properties
        /// changes it for all callers.
        /// </summary>
        public static BratenorKeyInput NoneKey { get; } = new BratenorKeyInput()
        {
            Ctrl_press = false,
            Shift_press = false,
            Alt_press = false,
            Key_value = Key.None
        };
    }
}
