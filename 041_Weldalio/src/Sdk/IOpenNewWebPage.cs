namespace Weldalio.Sdk
{
    /// <summary>
    /// A page that opens web addresses in tabs of its own (the discovery pages): the web pages and the
    /// discovery items hand it an address or an app item to open.
    /// </summary>
    public interface IOpenNewWebPage
    {
        void InsertNewWeb(string url);

        void OpenNewUrl(Weldalio.Context.Misc.WebAppItem AppItem);
    }
}
