using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Securities a request or subscription is about.
    /// </summary>
    public interface ISecuritiesHolder
    {
        IReadOnlyCollection<Security> Securities { get; set; }
    }
}
