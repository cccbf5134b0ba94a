/*
 * An IRule that, given an item, returns other items drawn from All, either relative to a second
 * group Group2 or relative to the item itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    public class MetuxRule<T> : IRule<T>
    {
        IEnumerable<T> All;
        IEnumerable<T> Group2;
        public MetuxRule(IEnumerable<T> all, IEnumerable<T> group2)
        {
            All = all;
            Group2 = group2;
        }
        public MetuxRule(IEnumerable<T> all)
        {
            All = all;
        }
        public List<T> GetOther(T current)
        {
            // With All {1,2,3,4} and Group2 {1,2}: current 1 gives {3,4}, current 3 gives {1,2};
            // without Group2, current 3 gives {1,2,4}. Except also drops duplicates.
            if(Group2!=null)
            {
                if (Group2.Contains(current))
                    return All.Except(Group2).ToList();
                else
                    return Group2.ToList();
            }

            return All.Except(new List<T> { current }).ToList();
        }       
    }



}
