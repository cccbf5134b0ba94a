/*
 * Declares a value that formats, compares, may be flagged bad, and offers ordered and equality
 * tests.
 */
using System;

namespace GalvoLin
{
    public interface IVariable:IFormattable,IComparable
    {
        bool IsBad { get; }

        bool IsBiggerThan(IVariable variable);

        bool IsBiggerThanOrEquals(IVariable variable);

        bool IsLessThan(IVariable variable);

        bool IsLessThanOrEquals(IVariable variable);

        bool IsEquals(IVariable variable);
    }
}
