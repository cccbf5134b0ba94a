/*
 * Opens the Sdk windows for adding securities to a block and for removing one security from
 * blocks. For the add window, the caller's IBlockStockChangeSetable is wrapped in
 * SdkBlockStockChangeSetable so the Sdk can call back into it.
 */
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Adapts the app-level interface to the Sdk one; each call forwards the block and securities
    /// unchanged.
    /// </summary>
    class SdkBlockStockChangeSetable : Sdk.IBlockStockChangeSetable
    {
        IBlockStockChangeSetable _blockStockChangeSetable;
        internal SdkBlockStockChangeSetable(IBlockStockChangeSetable blockStockChangeSetable)
        {
            _blockStockChangeSetable = blockStockChangeSetable;
        }
        public bool AddSecurityToBlock(Core.Block block, List<Core.Security> codes)
        {
            // When the wrapped object is null, this method and the other two return false instead
            // of throwing.
            return _blockStockChangeSetable?.AddSecurityToBlock(block, codes) ?? false;
        }

        public bool DelBlock(Core.Block block, List<Core.Security> codes)
        {
            return _blockStockChangeSetable?.DelBlock(block, codes) ?? false;
        }

        public bool IsInBlock(Core.Block blockid, Core.Security security)
        {
            return _blockStockChangeSetable?.IsInBlock(blockid, security) ?? false;
        }
    }

#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class BlockStockHelper : Util.Singleton<BlockStockHelper>, IBlockStockHelper
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {


        public void ShowWindowToAddSecuritesToBlock(string titleKey, System.Windows.Window ParentWindow, IBlockStockChangeSetable blockStockChangeSetable, Core.Block block)
        {
            // A new wrapper is built on each call, around whatever object the caller passes, null
            // included.
            Sdk.Helpers.ShowBlockStockAddSecuritesWindow(titleKey, ParentWindow, new SdkBlockStockChangeSetable(blockStockChangeSetable), block);
        }

        public void ShowWindowToDeleteSecurityFromBlocks(Core.Security selected_security)
        {
            // A null or bad security opens no window.
            if (Core.Security.IsNullOrBad(selected_security))
            {
                return;
            }
            Sdk.DeleteBlockWindow win = new Sdk.DeleteBlockWindow();
            // ShowWindowAsync is called with the selected security, and its result is not awaited
            // here.
            win.ShowWindowAsync(selected_security);
        }

    }
}
