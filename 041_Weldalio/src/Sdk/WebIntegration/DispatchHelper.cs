/*
 * Extension method that fetches a dictionary entry as a reference type, returning null when the
 * key is missing.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk.WebIntegration
{
    public static class DispatchHelper
    {
        public static T GetValue<T>(this IDictionary<String, Object> user, String key) where T : class
        {
            if (!user.ContainsKey(key))
            {
                return null;
            }

            // The as cast gives null instead of throwing when the stored value is not a T.
            return user[key] as T;
        }
    }
}
