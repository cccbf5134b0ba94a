/*
 * A comparable, formattable value with a bad-value flag and ordering tests against another
 * IVariable; the comparison rules are left to each implementer.
 */
using System;
using Weldalio.Core;
namespace GalvoLin
{
    public interface IVariable : IFormattable, IComparable
    {
        bool IsBad { get; }

        bool IsBiggerThan(IVariable variable);

        bool IsBiggerThanOrEquals(IVariable variable);

        bool IsLessThan(IVariable variable);

        bool IsLessThanOrEquals(IVariable variable);

        bool IsEquals(IVariable variable);
    }
}
