/*
 * Contract for the entry tree, page enablement lists and navigation by page name. It derives from
 * IContextService, so ContextServiceLocator.Get can return it.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public interface IClawEntryService : IContextService
    {
        List<EntryNode> GetCurrentEntries();

        List<string> EnablePages { get; set; }

        List<string> EnableExpandPages { get; set; }

        Dictionary<string, bool> GetExpandEntry();

        bool TryGetPageResourceKey(string pageName, out string key);

        string ResolveResourceKey(string key);

        bool GoToPage(string pageName, object args = null);
    }
}
