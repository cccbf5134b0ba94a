/*
 * Reads a dictionary entry by key as a reference type, giving null when the key is missing or the
 * value has another type.
 */
using System.Collections.Generic;

namespace Weldalio.CompositeControl.WebIntegration
{
    public static class DispatchHelper
    {
        public static T GetValue<T>(this IDictionary<string, object> user, string key) where T : class
        {
            if (!user.ContainsKey(key))
            {
                return default;
            }

            // The as cast yields null instead of throwing when the stored value is not a T.
            return user[key] as T;
        }
    }
}
