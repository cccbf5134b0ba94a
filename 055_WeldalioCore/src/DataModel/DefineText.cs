namespace Weldalio.Core.DataModel
{
  /// <summary>
  /// Fixed yes/no and allow/prohibit texts, with Default at zero.
  /// </summary>
  public enum DefineText
  {
    Default,
    Yes,
    No,
    Allow,
    Prohibit,
  }
}
