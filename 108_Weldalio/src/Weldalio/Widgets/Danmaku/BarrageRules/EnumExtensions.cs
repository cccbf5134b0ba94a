/*
 * Attaches one string to a field; AttributeUsage limits it to fields and a single instance each.
 */
using System;

namespace Weldalio.Widgets.Danmaku.BarrageRules
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class StringValueAttribute : Attribute
    {
        public string Value { get; private set; }

        public StringValueAttribute(string value)
        {
            Value = value;
        }
    }
}
