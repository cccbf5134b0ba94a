namespace Weldalio.Core
{
  /// <summary>
  /// Trading session states; UnKnow is last and None comes before it.
  /// </summary>
  public enum TradeClass
  {
    PreMarket,
    Intraday,
    PostMarket,
    Closed,
    Current,
    None,
    UnKnow,
  }
}
