/*
 * Matches a key event against one key plus modifiers, comparing the keyboard's current modifier
 * state through IsEqual. The SpecialAlt variant also accepts the key from SystemKey, which is
 * where WPF reports keys pressed while Alt is held.
 */
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public static class KeyEventArgsExtension
    {
        public static bool IsKeyPack(this KeyEventArgs input_key_args, Key key, params ModifierKeys[] modifiers)
        {
            var key_equal = input_key_args.Key == key;

            bool modifier_key_equal = input_key_args.KeyboardDevice.Modifiers.IsEqual(modifiers);

            return key_equal && modifier_key_equal;
        }


        public static bool IsKeyPackSpecialAlt(this KeyEventArgs input_key_args, Key key, params ModifierKeys[] modifiers)
        {
            var key_equal = input_key_args.Key == key || input_key_args.SystemKey == key;

            bool modifier_key_equal = input_key_args.KeyboardDevice.Modifiers.IsEqual(modifiers);
            return key_equal && modifier_key_equal;
        }
    }
}
