namespace Weldalio.Core
{
  /// <summary>
  /// Price adjustment modes, where Exclude means the prices are left unadjusted.
  /// </summary>
  public enum RightStatus
  {
    Exclude,
    Forward,
    Backward,
    /// <summary>
    /// No adjustment chosen yet (a chart's starting state).
    /// </summary>
    Inactive,
    /// <summary>
    /// Adjustment modes that the candle handlers ask the server for:
    /// the financial-data requests' Immortal and
    /// EntireBackward, the TAS volume pane's RightDefault, the old engine's Forbidden.
    /// </summary>
    Immortal,
    EntireBackward,
    RightDefault,
    Forbidden,
    /// <summary>The mode the 60-day mini candle pack asks for (108 CandlePack60).</summary>
    IncrRight,
    /// <summary>The mode the option charts' discrete time axis asks for with the commodity index's last day candle
    /// (108 XAxisDateTimeDiscretePipeline).</summary>
    negative,
    /// <summary>
    /// The V4 protocol's name ("actual") for unadjusted prices, the same value as Exclude.
    /// </summary>
    Actual = Exclude,
    /// <summary>
    /// The names other callers give the same three states: unadjusted, forward- and backward-adjusted.
    /// </summary>
    None = Exclude,
    NoRight = Exclude,
    Front = Forward,
    Pre = Forward,
    BeforeRight = Forward,
    adjusted_forward = Forward,
    Back = Backward,
    AfterRight = Backward,
    no_right = Exclude,
    forward_right = Forward,
    back_right = Backward,
    backward = Backward,
    forward = Forward,
    original = Exclude,
    /// <summary>The pipe service's name (source data) for unadjusted prices.</summary>
    SrcData = Exclude,
    不复权 = Exclude,
    NOFUFUQUAN = Exclude,
    NotRight = Exclude,
    FORWARD = Forward,
    BACKWARD = Backward,
    NONE = Exclude,
    none = Exclude,
    kNoRight = Exclude,
    /// <summary>The trend's yesterday-volume pane's name for unadjusted day candles (002 TrendYesterdayVolumeHandler).</summary>
    RightNone = Exclude,
    PRE = Forward,
    kDirect = Forward,
    front_adjusted = Forward,
    BACK = Backward,
    kInverse = Backward,
    before_slipt_share = Exclude,
    No = Exclude,
    Unknown = Exclude,
    // The drawing tools' names: unadjusted, and forward-adjusted (FuQuan, the saved code 1 as the RightManagers
    // read it; Opened, the adjustment turned on).
    Normal = Exclude,
    FuQuan = Forward,
    Opened = Forward,
    // The candle chart group's rights menu.
    NoneRight = Exclude,
    FrontRight = Forward,
    BackRight = Backward,
  }
}
