/*
 * Exports this module for composition as a ViewableModule, identifies it by the CheckVersion
 * internal key, and builds its widget on request.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Modules.CheckVersion
{
    [Export(typeof(ViewableModule))]
    public class CheckVersionModule : ViewableModule
    {
        #region ModuleKey
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.CheckVersion;
            }
        }
        public override Widget CreateWidget()
        {
            // Each call builds a new widget bound to this module; none is cached.
            var widget = new CheckVersionWidget(this);
            return widget;
        }
        #endregion
   }
}
