/*
 * Registers the security grid as a viewable module: it reports the SecurityGrid widget key and
 * creates a SecurityGridWidget that holds a reference to this module.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets{    
    public class SecurityGridModule : ViewableModule
    {
        public override string WidgetKey { get { return WidgetKeys.SecurityGrid; } }
        public override Widget CreateWidget( )
        {
            return new SecurityGridWidget( this );
        }
    }
}
