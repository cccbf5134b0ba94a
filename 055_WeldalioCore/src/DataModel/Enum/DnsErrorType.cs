/*
 * Gives the outcome codes of a DNS lookup; Success is 0, the default value.
 */
namespace Weldalio.Core.DataModel.Enum
{
  public enum DnsErrorType
  {
    Success,
    ArgumentNull,
    ArgumentOutOfRange,
    ArgumentIllegal,
    SocketError,
    Empty,
  }
}
