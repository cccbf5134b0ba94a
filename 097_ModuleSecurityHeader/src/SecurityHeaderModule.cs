/*
 * Registers a security-header module for MEF discovery, giving its key and a widget that
 * references it.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;

namespace Module.SecurityHeader
{
    [Export(typeof(ViewableModule))]
    public class SecurityHeaderModule : ViewableModule
    {
        public SecurityHeaderModule() { }

        public override ModuleKey key => InternalKeys.SecurityHeader;

        /// <summary>
        /// Each call builds a new widget.
        /// </summary>
        public override Widget CreateWidget() => new SecurityHeaderWidget(this);
    }
}
