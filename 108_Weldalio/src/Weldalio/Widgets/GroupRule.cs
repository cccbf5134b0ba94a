/*
 * An IRule whose GetOther returns a new empty list for any input, whatever group was passed to the
 * constructor.
 */
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class GroupRule<T> : IRule<T>
    {
        IEnumerable<T> Group;
        public GroupRule(IEnumerable<T> group)
        {
            Group = group;
        }
        public List<T> GetOther(T current)
        {
            return new List<T> { };
        }
    }


}
