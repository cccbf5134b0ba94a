/*
 * A Window that gives UI Automation one cached CustomWindowAutomationPeer, unless
 * AutomationPeerHelper enables automation peers, in which case the default WPF peer is used.
 */
using System.Windows;
using Weldalio.UI.Tools;
using System.Windows.Automation.Peers;
using System.Windows.Interop;
using static Weldalio.UI.Theme;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    class UnAPWindow: Window
    {
        CustomWindowAutomationPeer _automation;
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if(AutomationPeerHelper.IsEnableAutomationPeer){
                return base.OnCreateAutomationPeer();
            }
            // The custom peer is created on the first request and reused after that.
            if(_automation == null){
                _automation = new CustomWindowAutomationPeer(this);
            }
            return _automation;
        }
    }
}
