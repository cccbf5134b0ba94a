namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A quote widget that can hide its suspension brand (the full-screen page, the security list
    /// and the brief board switch it).
    /// </summary>
    public interface IShowStopBrandSettable
    {
        bool IsStopShow { get; set; }
    }
}
