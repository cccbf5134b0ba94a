/*
 * Declares an empty user control with no content or members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;



namespace Module.DiscoveryWidget
{
    public class SystemAppControl : UserControl
    {
        public SystemAppControl()
        {

        }
        
    }

}
