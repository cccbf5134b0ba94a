namespace Weldalio.Core
{
  /// <summary>
  /// Trading session states, then the classes that quote fields are registered under.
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
    Stock,
    Generic,
    ExchangeTrade,
    Normal,
    Security,
    Position,
    Common,
    EQ,
  }
}
