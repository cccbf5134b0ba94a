/*
 * Returns the DescriptionAttribute text declared on an enum member, or the value's ToString text
 * when there is none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Weldalio.Util;



public static class EnumExtension
{
    public static string GetDescription(this Enum enumValue)
    {
        // 获取枚举字段上的DescriptionAttribute属性
        string enumString = enumValue.ToString();
        // GetField finds nothing for a value that is not a single named member, such as an
        // undefined (E)42, so its number text is returned.
        object[] objs = enumValue.GetType().GetField(enumString)?.GetCustomAttributes(typeof(DescriptionAttribute), false) ?? Array.Empty<object>();
        if (objs.Length == 0)
        {
            return enumString;
        }
        else
        {
            // 返回属性描述
            return ((DescriptionAttribute)objs[0]).Description;
        }
    }
}
