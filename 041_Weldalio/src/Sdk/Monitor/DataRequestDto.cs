/*
 * Exposes DataRequest in the Monitor namespace as a subclass that adds no members.
 */
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Monitor
{
    public class DataRequestDto : DataRequest
    {
    }
}
