namespace Weldalio.Core.DataModel.Enum
{
  /// <summary>
  /// Request outcomes that are counted for statistics, with TimeOut at zero.
  /// </summary>
  public enum StatisticPackType
  {
    TimeOut,
    BadResponse,
    SuccessResponse,
  }
}
