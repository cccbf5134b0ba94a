/*
 * Identifies a dispatcher by a settable OwenerUId Guid and a Name string.
 */
using System;

namespace Weldalio.Core.Interfaces.Dispatcher
{
    public interface IDataDispatcher
    {

        Guid OwenerUId { get; set; }

        string Name { get; set; }
    }
}
