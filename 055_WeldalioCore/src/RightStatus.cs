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
  }
}
