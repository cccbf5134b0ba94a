/*
 * Lists the outcomes a TCP connect attempt can report, each with a fixed integer code from 0
 * (Success) to 9.
 */
namespace Weldalio.Core.DataModel.Enum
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
    }
}
