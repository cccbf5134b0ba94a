/*
 * Turns a null sequence into an empty list so callers can enumerate without null checks.
 */
using System.Collections.Generic;

namespace Infrastructure.Common
{
    public static class ParamsCheckExtensions
    {
        public static IEnumerable<T> CheckListNull<T>(this IEnumerable<T> list)
        {
            if (list is not null)
            {
                return list;
            }
            // Each null call gets a new empty list.
            return new List<T>();

        }
        
    }
}
