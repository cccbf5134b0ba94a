namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that can be switched between its full and its brief layout.
    /// </summary>
    public interface IWidgetModeSetable
    {
        WidgetMode mode { get; set; }
    }
}
