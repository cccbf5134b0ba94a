/*
 * Exports through MEF a viewable module that answers the ShowImporWindows key with a
 * ShowImportWindowsWidget, which importSecurity in the block manager widget hosts in a modal
 * import window.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Sdk;
using System.ComponentModel.Composition;

namespace Module.BlockStockSetPanel
{
    /// <summary>
    ///  导入证券的窗口
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class ShowImportWindowsModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.ShowImporWindows; }
        }

        public override Widget CreateWidget()
        {
            return new ShowImportWindowsWidget(this);
        }
    }

}
