using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.SnapFlux
{
    /// <summary>
    /// A check a snapshot passes before it is transcoded; true drops the snapshot.
    /// </summary>
    public interface ISnapFluxFilter
    {
        bool ShouldFilter(Security security, IDictionary<QuoteField, object> values);
    }
}
