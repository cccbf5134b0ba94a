/*
 * Subclasses the legacy expand page and, once built, replaces its factory with the B2B one.
 */
using Weldalio.NanoApps.LegacyPages;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    internal class ExpandPage : Weldalio.NanoApps.LegacyPages.ExpandPage
    {
        public ExpandPage() : base()
        {
            ExpandPageFactory= new ExpandPageFactoryB2B();
        }

    }
}
