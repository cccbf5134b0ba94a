namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 自定义的cell
    /// </summary>
    public interface ICellShowProvider
    {
        /// <summary>
        /// Provides the content shown on cell mouse-over.
        /// </summary>
        ICellMouseOverShow MouseOverShowProvider { get; set; }
    }
}
