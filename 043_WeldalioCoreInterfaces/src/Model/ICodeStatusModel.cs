using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Code status request of the older distractor API.
    /// </summary>
    public interface ICodeStatusModel : ISerializer
    {
        IEnumerable<Security> Securities { get; set; }
    }
}
