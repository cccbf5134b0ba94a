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
    Normal,
    Security,
    Position,
    Common,
    EQ,
    /// <summary>Every trade class: the one that an unknown trade-class key maps to.</summary>
    All,
    /// <summary>The exchange's bond trade: its snapshot pushes are not merged into the pool.</summary>
    BK,
    /// <summary>The class that the JSON dispatchers register fields under when the reply names none.</summary>
    SH_SELL_QUEUE,
    /// <summary>The class that the tick (trade-by-trade) reply's fields are registered under.</summary>
    By_trade,
    /// <summary>The session the V2 tick dispatcher requests as trade history rather than as a US pre/post-market range.</summary>
    QMT = 18,
    /// <summary>The exchange's regular trade: the pool that quotes are merged into, where the stock fields are read.</summary>
    ExchangeTrade = Stock,
    /// <summary>The spot (cash) market, as the draw-line regression reads its latest price: the stock class.</summary>
    SpotsMarket = Stock,
    /// <summary>The spot class that the sort replies' fields are tagged with: the spot market's class.</summary>
    Spot = SpotsMarket,
    /// <summary>The names other callers give the same classes: the pre-market, intraday and post-market sessions, the stock class, none.</summary>
    BeforeMarket = PreMarket,
    AM = PreMarket,
    Mintraday = Intraday,
    AfterMarket = PostMarket,
    PM = PostMarket,
    stock = Stock,
    NONE = None,
    /// <summary>The names 121's TradeClassHelper gives the sessions of the reply's trade-class keys.</summary>
    pre_market = PreMarket,
    intraday = Intraday,
    post_market = PostMarket,
    current = Current,
    closed = Closed,
    unknown = UnKnow,
    /// <summary>The open (intraday) session, under the name the trade-SDK K-line worker gives it.</summary>
    open = Intraday,
    /// <summary>The names the reply parsers give the stock class when they look a quote field up by id.</summary>
    QUOTE = Stock,
    shares = Stock,
    Shanghai = Stock,
    /// <summary>The pre- and post-market sessions together, the class the US extended-hours tick requests are made for.</summary>
    PrePostMarkets = 19,
    /// <summary>The class the quote tables create their header columns' fields under.</summary>
    Future = 20,
    /// <summary>The class the quote tables' real-time columns are made under (068's cell factory): the stock class, as the quote fields are.</summary>
    RealTime = Stock,
    /// <summary>The class of the pools' own columns that no quote server gives (108's results pool, its forecast column).</summary>
    Other = 21,
    /// <summary>The class of the finance chart's cash-flow rows (108 Charting/FinanceData).</summary>
    Finance = 22,
    /// <summary>The class of an extended field that the main widget asks for by its id.</summary>
    Extend = 23,
    /// <summary>The class of the plain fields that the trade client's quote requests name.</summary>
    Simple = 24,
    /// <summary>The cash (spot) market's class, as the AI-similarity page looks its columns up: the stock class.</summary>
    cash = Stock,
      // The security grid's names for a share's class (A shares, equity, the normal cash trade) and its text columns' own class.
      A = Stock,
      EQUITY = Stock,
      CASH_NORMAL = Stock,
      Str = 25,
    /// <summary>The names the script (formula) indicator handlers give the cash market's class when they look their extra fields up: the stock class, as cash.</summary>
    Cash = Stock,
    SPOT = Stock,
    /// <summary>The class of the fields a Python indicator asks for by id.</summary>
    QUAMEVIK = 26,
    /// <summary>The class of a level-2 field that 108's new header tags ask for by id.</summary>
    Level2 = 27,
    /// <summary>The V1 sort parser's key class for the Chinese shares its rows hold: the stock class, as A.</summary>
    CN = Stock,
  }
}
