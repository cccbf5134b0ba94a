/*
 * Read-only collection of the fields an implementer requests for its grid.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IIntradeRequestFields
    {
        ICollection<Field> RequestFields { get; }
    }
}
