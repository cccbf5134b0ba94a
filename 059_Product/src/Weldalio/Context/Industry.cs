/*
 * Holds a settable industry record: its security, its parent, and the flag IndustryManager uses to
 * choose how to count children.
 */
using Weldalio.Core;

namespace Weldalio.Context
{
    class Industry : IIndustry
    {
        public Security Security { get ; set ; }

        public IIndustry ParentIndustry { get; set; }

        public bool ChildIsIndustry { get; set; }
    }
}
