namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that can be shown inside a mini app panel, where it takes its smaller form.
    /// </summary>
    public interface IMiniAppConfig
    {
        bool IsMiniApp { get; set; }
    }
}
