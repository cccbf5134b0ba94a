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
    /// <summary>
    /// The names the calculators give: None and Forbid are Default and Prohibit; the others are the
    /// states of registration, difference of voting rights, subscription, IOPV, T+n and conversion.
    /// </summary>
    None = Default,
    Forbid = Prohibit,
    NullText,
    IsReg,
    NotReg,
    NORule,
    IsDiff,
    NotDiff,
    CanRegister,
    CannotRegister,
    CanSubscription_1,
    CanSubscription_2,
    IOPVStatus_1,
    IOPVStatus_2,
    T0,
    T1,
    T2,
    T3,
    T4,
    Convert,
    CannotConvert,
  }
}
