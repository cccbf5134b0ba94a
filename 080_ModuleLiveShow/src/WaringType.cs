/*
 * Declares five named values, T1 through T5, with no logic.
 */
namespace Module.LiveShow
{
  public enum WaringType
  {
    T1,
    T2,
    T3,
    T4,
    T5
  }
}
