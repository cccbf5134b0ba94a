using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Option block trade request for securities.
    /// </summary>
    public interface IOptionBlockParameters : ISerializer, ISecuritiesHolder
    {
    }
}
