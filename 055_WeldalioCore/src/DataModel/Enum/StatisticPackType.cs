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
    // The same kinds of pack under the names the sessions and the statistics service give them.
    Bad = BadResponse,
    Good = SuccessResponse,
    TimeOutPack = TimeOut,
    BadPack = BadResponse,
    NormalPack = SuccessResponse,
    BadPackRealPackType,
  }
}
