namespace Weldalio.Sdk
{
    /// <summary>
    /// Shows the header of a view.
    /// </summary>
    public interface IHeaderSet
    {
        void ShowHeader();
    }
}
