/*
 * Registers the security header as a viewable module: it reports its widget key and creates a new
 * SecurityHeaderWidget bound to this module on each request.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.Widgets
{
    public class SecurityHeaderModule : ViewableModule
    {
        public SecurityHeaderModule()
            : base()
        {
        }

        public override string WidgetKey { get { return WidgetKeys.SecurityHeader; } }

        public override Widget CreateWidget()
        {
            return new SecurityHeaderWidget(this);
        }       
    }
}
