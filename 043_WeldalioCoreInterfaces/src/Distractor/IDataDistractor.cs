/*
 * Base contract giving each request interface here an owner Guid and a name.
 */
using System;

namespace Weldalio.Core.Interfaces.Distractor
{
    public interface IDataDistractor
    {
        Guid OwenerUId { get; set; }
        string Name { get; set; }
    }
}
