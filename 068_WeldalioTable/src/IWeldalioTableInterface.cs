using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// A quote table as its business sees it when building a menu: the securities selected in it.
    /// </summary>
    public interface IWeldalioTableInterface
    {
        IReadOnlyCollection<Security> SelectedSecurities { get; }
    }
}
