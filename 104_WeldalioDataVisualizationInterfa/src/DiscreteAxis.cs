/*
 * Base for axes whose positions are indexes into an ordered scales list. value_to_index returns
 * the first equal entry by linear search and ignores findNearBy. index_to_value gives new
 * scale_type() for any index outside the list, which is why scale_type needs a parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization.Interface
{
    public abstract class DiscreteAxis<scale_type> where scale_type : new()
    {
        public List<scale_type> scales = new List<scale_type>();

        public virtual int value_to_index(scale_type value, bool findNearBy=false)
        {
            for (int i = 0; i < scales.Count; ++i)
            {
                if (scales[i].Equals(value))
                {
                    return i;
                }
            }
            return -1;
        }
        public scale_type index_to_value(int index)
        {
            if (index >= 0 && index < scales.Count)
            {
                if (scales.Count == 0)
                {
                    return new scale_type();
                }
                return scales[index];
            }
            return new scale_type();
        }

    }
}
