namespace Weldalio.Core.DataModel.Enum
{
  /// <summary>
  /// Which name-lookup source answers a request, the operator's or JalsavanDns.
  /// </summary>
  public enum DNSType
  {
    OperatorDns,
    JalsavanDns,
  }
}
