using System;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Finds a queued order by its volume and time, with the volume queued ahead of it (written
    /// from its implementers, DelegateIndex and DelegateSearcher).
    /// </summary>
    public interface IDelegateIndex
    {
        (IOrderLevelItem Record, long Offset)? FirstOrDefault(long volume, DateTime from);
    }
}
