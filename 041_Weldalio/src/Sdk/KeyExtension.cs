/*
 * Classifies WPF Key values by membership in a list or in a contiguous span of the Key
 * enumeration.
 */
namespace Weldalio.Sdk
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;

    public static class KeyExtension
    {
        public static bool IsOneOf(this Key key, params Key[] keys)
        {
            // An empty list gives false.
            return keys.Any(k => k == key);
        }

        public static bool IsCtrl(this Key key)
        {
            return key.IsOneOf(Key.LeftCtrl, Key.RightCtrl);
        }

        public static bool IsAlt(this Key key)
        {
            return key.IsOneOf(Key.LeftAlt, Key.RightAlt);
        }

        public static bool IsShift(this Key key)
        {
            return key.IsOneOf(Key.LeftShift, Key.RightShift);
        }

        public static bool IsArrow(this Key key)
        {
            // Left, Up, Right and Down are consecutive in the enumeration, so the range holds
            // exactly these four.
            return key.IsInRange(Key.Left, Key.Down);
        }

        public static bool IsInRange(this Key key, Key lower_limit, Key upper_limit)
        {
            // Both limits are inclusive and compare by the underlying enum value.
            return ((key >= lower_limit) && (key <= upper_limit));
        }

        public static bool IsLetter(this Key key)
        {
            return key.IsInRange(Key.A, Key.Z);
        }

        public static bool IsNumber(this Key key)
        {
            return key.IsInRange(Key.D0, Key.D9);
        }

        public static bool IsNumPad(this Key key)
        {
            return key.IsInRange(Key.NumPad0, Key.NumPad9);
        }

        public static bool IsOperator(this Key key)
        {
            // The span from Multiply to Divide also holds Add, Separator, Subtract and Decimal.
            return key.IsInRange(Key.Multiply, Key.Divide);
        }
    }
}
