using System;
using System.Net;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    /// <summary>
    /// Stand-in for the sign-in server's encrypted socket, which always refuses. The socket would send the B2B sign-in's request and password block to an auth
    /// server address and answer the server's encrypted reply, or time a server's answer for the network settings.
    /// No server is reached: every request gets no reply (the
    /// sign-in reads "no passport" and refuses) and every server counts as not answering.
    /// </summary>
    internal static class HcryptEncryptSocket
    {
        /// <summary>No reply: the sign-in server is not reached.</summary>
        public static Task<byte[]> StartSendDataTask(IPEndPoint endPoint, string otherData, string password)
        {
            Logger.Warning($"sign-in request to {endPoint}: the sign-in server is not reached, no reply");
            return Task.FromResult<byte[]>(null);
        }

        /// <summary>No answer (<see cref="TimeSpan.MaxValue"/>): the sign-in server is not reached.</summary>
        public static Task<TimeSpan> StartSpeedAsyncTask(IPEndPoint endPoint, TimeSpan timeout)
        {
            return Task.FromResult(TimeSpan.MaxValue);
        }
    }
}
