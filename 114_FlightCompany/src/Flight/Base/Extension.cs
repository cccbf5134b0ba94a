using System;
using System.ComponentModel;
using System.Reflection;

namespace Flight.Base
{
    public static class Extension
    {
        /// <summary>
        /// 枚举值的显示文字：取 Description 特性，没有时取枚举名。
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? value.ToString();
        }
    }
}
