namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Takes a plain url string; nothing returned tells whether the page opened.
    /// </summary>
    public interface IExplorerHelper : IWeldalioInterface
    {
        /// <summary>
        /// 唤起浏览器窗口打开一个网页。
        /// </summary>
        /// <param name="url"></param>
        void OpenHttp(string url);
    }
}
