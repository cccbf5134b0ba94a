/*
 * Request with an instance id, string parameters, object-valued API parameters, a settable
 * protocol type and a read-only status, serialized by ToBinaryPack.
 */
using Weldalio.Core.Protocols.Model;
using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    public interface IRequest
    {
        int InstanceID { get; set; }

        IDictionary<string, string> Parameters { get; }

        IDictionary<string, object> ApiParameters { get; }

        IBinaryPack ToBinaryPack();

        ProtocolType RequestType { get; set; }

        RequestStatus Status { get; }
    }
}
