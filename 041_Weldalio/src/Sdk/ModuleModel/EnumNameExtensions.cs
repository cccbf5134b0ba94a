using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Weldalio.Sdk.ModuleModel
{
    public static class EnumNameExtensions
    {
        /// <summary>Each enum type's first-declared member name by value, read once per type.</summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<long, string>> firstNames = new ConcurrentDictionary<Type, Dictionary<long, string>>();

        /// <summary>
        /// The name of the member declared first with this value, or null for a value no member has.
        /// Later members of the same value are other names for it, and Enum.GetName and ToString may
        /// return any of them; a saved scheme and a conversion by name take this one.
        /// </summary>
        public static string FirstDeclaredName(this Enum value)
        {
            var names = firstNames.GetOrAdd(value.GetType(), type =>
            {
                var byValue = new Dictionary<long, string>();
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).OrderBy(field => field.MetadataToken))
                {
                    long number = Convert.ToInt64(field.GetValue(null));
                    if (!byValue.ContainsKey(number))
                    {
                        byValue[number] = field.Name;
                    }
                }
                return byValue;
            });
            return names.TryGetValue(Convert.ToInt64(value), out var name) ? name : null;
        }
    }
}
