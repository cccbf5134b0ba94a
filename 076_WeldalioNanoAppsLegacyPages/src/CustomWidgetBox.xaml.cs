/*
 * Code-behind for a Border-based control whose layout lives in XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;

using Weldalio.UI;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class CustomWidgetBox : Border
    {
        public CustomWidgetBox()
        {
            InitializeComponent();
        }
    }
}
