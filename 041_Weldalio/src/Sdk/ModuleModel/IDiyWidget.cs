namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that can be placed in a DIY layout; the DIY wrapper sets IsDiyWidget on the
    /// widget it hosts.
    /// </summary>
    public interface IDiyWidget
    {
        bool IsDiyWidget { get; set; }
    }
}
