/*
 * Compares ModifierKeys flag sets, either as a subset test or as an exact match against the OR of
 * the listed flags.
 */
namespace Weldalio.Sdk
{
    using System.Windows.Input;

    public static class ModifierKeysExtension
    {
        /// <summary>
        /// Extra pressed modifiers are allowed, and an empty list gives true.
        /// </summary>
        public static bool Contains(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            foreach (ModifierKeys keys in modifiers)
            {
                if (!input_modifiers.IsOneOf(keys))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsEqual(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            ModifierKeys keys = ModifierKeys.None;
            foreach (ModifierKeys keys2 in modifiers)
            {
                keys |= keys2;
            }
            // This is an exact match: with Control and Shift pressed, IsEqual(Control) is false
            // but Contains(Control) is true, and no arguments matches only None.
            return (keys == input_modifiers);
        }

        public static bool IsOneOf(this ModifierKeys input_modifiers, ModifierKeys modifier)
        {
            return ((input_modifiers & modifier) == modifier);
        }
    }
}
