using System;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A value converted to the type its caller asks for (the key-data grid's title states call it
    /// on their texts).
    /// </summary>
    internal static class ValueConvertExtension
    {
        public static T Convert<T>(this object value)
        {
            if (value is T same)
                return same;
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }
}
