namespace Weldalio.Sdk.StockWarn.Core.Model
{
    /// <summary>Where a rule lives: in the local warn files, or on the cloud warn service.</summary>
    public enum WarnSource
    {
        Local,
        Remote,
    }

    /// <summary>The bell's phase: no rule, rules all disabled, rules armed, unread messages.</summary>
    public enum BellPhase
    {
        None,
        Disabled,
        Enabled,
        Flashing,
    }
}
