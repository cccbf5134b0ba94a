using Weldalio.Interface;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One command of the user's hotkey file: the key it is bound to ("Ctrl+Alt+A", "无" when
    /// unbound) and whether its key type is switched on.
    /// </summary>
    public class GlobalHotKeyModel
    {
        public HotkeyEnum GlobalHotkeyEnum { get; set; }

        public string GlobalHotKeyValue { get; set; }

        public bool GlobalEnable { get; set; }
    }
}
