/*
 * Lists three business kinds with values 0, 1 and 2 in declaration order.
 */
namespace Weldalio.Core.DataModel.Enum
{
  public enum BusinessType
  {
    DNS,
    ConServerInfo,
    TCP_CONNECT,
  }
}
