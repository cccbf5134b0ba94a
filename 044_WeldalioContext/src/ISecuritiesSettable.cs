/*
 * Lets a component be given a collection of securities.
 */
using System.Collections.Generic;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    public interface ISecuritiesSettable
    {
        ICollection<Security> Securities { get; set; }
    }
}
