namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that lays its columns out again for a new width.
    /// </summary>
    public interface IResizeWidth
    {
        void IsResizeWidth(double Width);
    }
}
