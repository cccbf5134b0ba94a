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
    /// The V4 protocol's name ("actual") for unadjusted prices, the same value as Exclude.
    /// </summary>
    Actual = Exclude,
  }
}
