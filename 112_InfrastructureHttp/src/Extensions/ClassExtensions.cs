/*
 * Turns an object's public properties that carry a Description attribute into a name-to-text map
 * keyed by the description, which the query-string and form-body builders then send as request
 * parameters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Infrastructure.Http.Extensions
{
    public static class ClassExtensions
    {
        public static Dictionary<string, string> ToDictionary<T>(this T obj)
        {
            // Reads properties from the runtime type, so a derived object passed as a base T still
            // contributes its own properties; a null obj fails here.
            var type = obj.GetType();
            var result = new Dictionary<string, string>();
            foreach (var propertyInfo in type.GetProperties())
            {
                var attribute = (DescriptionAttribute[])propertyInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attribute != null && attribute.Any())
                {
                    var description = attribute[0].Description;
                    var value = propertyInfo.GetValue(obj);
                    if (value != null)
                    {
                        // Properties whose value is null are left out; two properties sharing one
                        // description make Add throw.
                        result.Add(description, value.ToString());
                    }
                }
            }
            return result;
        }
    }
}
