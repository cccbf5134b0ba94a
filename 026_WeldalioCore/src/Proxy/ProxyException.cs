using System;

namespace Weldalio.Core.Proxy
{
    /// <summary>
    /// What went wrong while a request was relayed through the proxy.
    /// </summary>
    public enum ProxyExceptionType
    {
        SocketError,
        BadRequest,
        Unknow,
    }

    /// <summary>
    /// A failure of the proxy: its kind, and a message that the local proxy sends back after the
    /// request's HTTP version.
    /// </summary>
    public class ProxyException : Exception
    {
        public ProxyException(ProxyExceptionType type, string message, Exception innerException)
            : base(message, innerException)
        {
            Type = type;
        }

        public ProxyExceptionType Type { get; }
    }
}
