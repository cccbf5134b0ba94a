namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A status bar that rotates advertisement links: the links, the rotation interval and the
    /// width the text may take.
    /// </summary>
    public interface ISetADS
    {
        void SetAds(object links, double interval, double textWidth);
    }
}
