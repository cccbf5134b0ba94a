/*
 * Matches a key event against one key and an exact modifier set.
 */
namespace Weldalio.Sdk
{
    using System.Windows.Input;

    public static class KeyEventArgsExtension
    {
        public static bool IsKeyPack(this KeyEventArgs input_key_args, Key key, params ModifierKeys[] modifiers)
        {
            return (input_key_args.Key == key && input_key_args.KeyboardDevice.Modifiers.IsEqual(modifiers));
        }

        public static bool IsKeyPackSpecialAlt(this KeyEventArgs input_key_args, Key key, params ModifierKeys[] modifiers)
        {
            // With Alt held, WPF reports Key as System and the actual key in SystemKey.
            return (((input_key_args.Key == key) || (input_key_args.SystemKey == key)) && input_key_args.KeyboardDevice.Modifiers.IsEqual(modifiers));
        }
    }
}
