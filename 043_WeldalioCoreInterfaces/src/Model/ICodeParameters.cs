using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Request about the listed securities only (code status).
    /// </summary>
    public interface ICodeParameters : ISerializer, ISecuritiesHolder
    {
    }
}
