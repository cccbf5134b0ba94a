using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// A table's keyboard shortcuts: each "modifiers|key" (Alt=1, Ctrl=2, Shift=4, then the WPF key
    /// name) names the table command run for it, which TableCommandFunctionManager invokes with the
    /// table's selection. Subclasses fill the map in Initialize.
    /// </summary>
    internal abstract class KeyBoardManagerBase
    {
        protected readonly Dictionary<string, string> _dicKeysToFunctionName = new Dictionary<string, string>();

        protected KeyBoardManagerBase()
        {
            Initialize();
        }

        internal abstract void Initialize();

        /// <summary>
        /// Runs the command of the pressed shortcut; a key with no command does nothing. With Alt held
        /// WPF reports Key.System, and the real key is in SystemKey. The multi-stock page command also
        /// takes the items per side that the digit key names (4: 2x2, 9: 3x3, 6: 4x4).
        /// </summary>
        public bool HandleKeyDown(KeyEventArgs e, TableFunctionParameter parameter)
        {
            int modifiers = 0;
            var modifierKeys = e.KeyboardDevice.Modifiers;
            if (modifierKeys.HasFlag(ModifierKeys.Alt))
                modifiers += 1;
            if (modifierKeys.HasFlag(ModifierKeys.Control))
                modifiers += 2;
            if (modifierKeys.HasFlag(ModifierKeys.Shift))
                modifiers += 4;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (!_dicKeysToFunctionName.TryGetValue($"{modifiers}|{key}", out var functionName))
                return false;

            if (functionName == "GotoPageMultiStockPage")
            {
                var digits = Regex.Match(key.ToString(), @"\d+");
                var perSide = new Dictionary<int, int> { { 4, 2 }, { 9, 3 }, { 6, 4 } };
                if (digits.Success && perSide.TryGetValue(int.Parse(digits.Value), out int count))
                {
                    _ = TableCommandFunctionManager.InvokeFunction(functionName, parameter, count, count);
                }
                return true;
            }
            _ = TableCommandFunctionManager.InvokeFunction(functionName, parameter);
            return true;
        }
    }
}
