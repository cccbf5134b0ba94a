using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Models
{
    /// <summary>
    /// Option block trade request for securities.
    /// </summary>
    public interface IOptionBlockParameters : ISerializer, ISecuritiesHolder
    {
    }
}
