using System;

namespace Weldalio.Core.Proxy
{
    /// <summary>What went wrong in a proxied connection (the kinds the proxy code raises).</summary>
    public enum ProxyExceptionType
    {
        Unknow,
        BadRequest,
        SocketError,
    }

    /// <summary>
    /// A failure of a proxied connection, with its kind; the message is what the local proxy
    /// answers the client with.
    /// </summary>
    public class ProxyException : Exception
    {
        public ProxyException(ProxyExceptionType type, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Type = type;
        }

        public ProxyExceptionType Type { get; }
    }
}
