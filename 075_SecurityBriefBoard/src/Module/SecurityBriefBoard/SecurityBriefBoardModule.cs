/*
 * Registers a viewable module, exported through MEF, that reports the SecurityBriefBoard internal
 * key and creates its widget.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.SecurityBriefBoard
{
    [Export(typeof(ViewableModule))]
    public class SecurityBriefBoardModule : ViewableModule
    {
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.SecurityBriefBoard;
            }
        }
        /// <summary>
        /// Each call builds a new widget that keeps this module as its parent.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new SecurityBriefBoardWidget(this);
        }
    }
}
