using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Realtime snapshot request: securities and fields.
    /// </summary>
    public interface IRealtimeQuoteParameters : ISerializer, ISecuritiesHolder, IFieldsHolder
    {
    }
}
