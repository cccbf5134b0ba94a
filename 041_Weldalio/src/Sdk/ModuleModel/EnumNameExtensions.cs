using System;
using System.Linq;
using System.Reflection;

namespace Weldalio.Sdk.ModuleModel
{
    public static class EnumNameExtensions
    {
        /// <summary>
        /// The name of the member declared first with this value, or null for a value no member has.
        /// Later members of the same value are other names for it, and Enum.GetName and ToString may
        /// return any of them; a saved scheme and a conversion by name take this one.
        /// </summary>
        public static string FirstDeclaredName(this Enum value)
        {
            long number = Convert.ToInt64(value);
            return value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Convert.ToInt64(field.GetValue(null)) == number)
                .OrderBy(field => field.MetadataToken)
                .Select(field => field.Name)
                .FirstOrDefault();
        }
    }
}
