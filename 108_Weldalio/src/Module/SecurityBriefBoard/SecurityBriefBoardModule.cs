/*
 * Exports the security brief board to MEF as a ViewableModule part. It identifies itself by the
 * SecurityBriefBoard key and creates a widget with this module as its parent.
 */
using System.ComponentModel.Composition;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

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

        public override Widget CreateWidget()
        {
            return new SecurityBriefBoardWidget(this);
        }
    }
}
