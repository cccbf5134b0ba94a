/*
 * Classifies WPF Key values by list membership or by inclusive ranges of the Key enum's numeric
 * order, so the ranges depend on that order. IsOperator spans Multiply, Add, Separator, Subtract,
 * Decimal and Divide, and IsArrow spans Left, Up, Right and Down. IsOneOf returns false for an
 * empty list.
 */
using System.Linq;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public static class KeyExtension
    {
        public static bool IsOneOf(this Key key, params Key[] keys) => keys.Any(k => k == key);

        public static bool IsCtrl(this Key key) => key.IsOneOf(Key.LeftCtrl, Key.RightCtrl);

        public static bool IsAlt(this Key key) => key.IsOneOf(Key.LeftAlt, Key.RightAlt);

        public static bool IsShift(this Key key) => key.IsOneOf(Key.LeftShift, Key.RightShift);

        public static bool IsLetter(this Key key) => key.IsInRange(Key.A, Key.Z);

        public static bool IsOperator(this Key key) => key.IsInRange(Key.Multiply, Key.Divide);

        public static bool IsNumber(this Key key) => key.IsInRange(Key.D0, Key.D9);

        public static bool IsNumPad(this Key key) => key.IsInRange(Key.NumPad0, Key.NumPad9);

        public static bool IsInRange(this Key key, Key lower_limit, Key upper_limit) =>
            key >= lower_limit && key <= upper_limit;

        public static bool IsArrow(this Key key) => key.IsInRange(Key.Left, Key.Down);
    }
}
