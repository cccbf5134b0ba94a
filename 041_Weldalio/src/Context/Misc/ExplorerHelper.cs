/*
 * Passes a URL unchanged to Sdk.ExplorerHelper.OpenHttp, giving the context layer a singleton
 * entry point for opening links.
 */
namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class ExplorerHelper : Util.Singleton<ExplorerHelper>, IExplorerHelper
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        //打开一个url
        public void OpenHttp(string url)
        {
            Sdk.ExplorerHelper.OpenHttp(url);
        }
    }
}
