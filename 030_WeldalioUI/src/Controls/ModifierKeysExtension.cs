/*
 * Flag tests over ModifierKeys that check whether given modifiers are held, either among others or
 * as an exact combination.
 */
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public static class ModifierKeysExtension
    {
        /// <summary>
        /// True when every bit of modifier is set in the input; passing ModifierKeys.None always
        /// gives true, because x &amp; 0 equals 0.
        /// </summary>
        public static bool IsOneOf(this ModifierKeys input_modifiers, ModifierKeys modifier)
        {
            return (input_modifiers & modifier) == modifier;
        }
        public static bool Contains(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            foreach (var modifier in modifiers)
            {
                if (!input_modifiers.IsOneOf(modifier)) { return false; }
            }
            return true;
        }
        /// <summary>
        /// ORs the arguments together and compares exactly, so extra held keys fail: for input
        /// Control|Shift, passing Control alone gives false, though Contains gives true. With no
        /// arguments, only None matches.
        /// </summary>
        public static bool IsEqual(this ModifierKeys input_modifiers, params ModifierKeys[] modifiers)
        {
            var temp_modifiers = ModifierKeys.None;
            foreach (var modifier in modifiers)
            {
                temp_modifiers |= modifier;
            }
            return temp_modifiers == input_modifiers;
        }
    }
}
