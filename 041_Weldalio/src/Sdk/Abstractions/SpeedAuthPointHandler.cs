/*
 * Asynchronous callback that takes an IP endpoint and produces a string.
 */
using System.Net;
using System.Threading.Tasks;
namespace Weldalio.Sdk.Abstractions
{
    public delegate Task<string> SpeedAuthPointHandler(IPEndPoint endPoint);
}
