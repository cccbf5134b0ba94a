/*
 * Two comparers for ordering Security objects, both delegating to CheckStockComparer.MarkCompare
 * and differing only in the boolean flag they pass.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    class ColorCheckStockComparer : IComparer<Security>
    {
        virtual public int Compare(Security x, Security y)
        {
            // Passes false; NumberCheckStockComparer passes true.
            return CheckStockComparer.MarkCompare(x, y, false);
        }
    }


    class NumberCheckStockComparer : IComparer<Security>
    {
        virtual public int Compare(Security x, Security y)
        {
            return CheckStockComparer.MarkCompare(x, y, true);
        }
    }
}
