/*
 * Holds a settable read-only security collection and serves as an option-block parameter and
 * serializer type.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Serialization;

namespace Snapshots
{
    internal class SecuritiesHolder : IOptionBlockParameters, ISerializer, ISecuritiesHolder
    {
        public IReadOnlyCollection<Security> Securities { get; set; }
    }
}
