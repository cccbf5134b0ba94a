/*
 * Exposes the status board as an MEF-exported viewable module that identifies itself by an
 * internal key and builds its widget on demand.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;
using Module.SystemStatusBoard;

namespace Module.SystemStatusBoard
{
    [Export(typeof(ViewableModule))]
    public class SystemStatusBoardModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.SystemStatusBoard; }
        }

        public override Widget CreateWidget()
        {
            return new SystemStatusBoardWidget(this);
        }
    }
}
