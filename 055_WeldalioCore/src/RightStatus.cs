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
    Back = Backward,
    AfterRight = Backward,
    no_right = Exclude,
    forward_right = Forward,
    back_right = Backward,
    backward = Backward,
    forward = Forward,
    original = Exclude,
    不复权 = Exclude,
    NOFUFUQUAN = Exclude,
    NotRight = Exclude,
    FORWARD = Forward,
    BACKWARD = Backward,
  }
}
