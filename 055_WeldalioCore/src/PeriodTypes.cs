/*
 * Lists period lengths in rising order; Defalt is 0, the default value.
 */
namespace Weldalio.Core
{
  public enum PeriodTypes
  {
    Defalt,
    Second,
    Minute,
    Day,
    Week,
    Month,
    Season,
    Year,
  }
}
