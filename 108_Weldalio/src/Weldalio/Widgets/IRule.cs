using System.Collections.Generic;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A selection rule: given the chosen item, the other items the rule takes out (a mutually
    /// exclusive set) or brings along.
    /// </summary>
    public interface IRule<T>
    {
        List<T> GetOther(T current);
    }
}
