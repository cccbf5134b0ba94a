/*
 * Outcome codes of a TCP connect attempt; Success is zero, so an unset result reads as success,
 * and the failure codes run 1 to 11.
 */
namespace Weldalio.Api.Quotes.Protocols.Events
{
    public enum TCPConnectErrorType
    {
        Success = 0,
        UnConnected = 1,
        AuthTimeOut = 2,
        AuthFailed = 3,
        ArgumentNull = 4,
        ArgumentOutOfRange = 5,
        SocketException = 6,
        ObjectDisposedException = 7,
        UnKnown = 8,
        ProxyTimeOut = 9,
        AuthExpired = 10,
        Failed = 11,
    }
}
