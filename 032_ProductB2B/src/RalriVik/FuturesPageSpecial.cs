/*
 * Customizes the futures page so its multi-page view is built from the base's four-square layout.
 */
using System.Windows.Controls;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RalriVik;

public class FuturesPageSpecial : FuturesPage
{
    protected override Grid create_multiplepage()
    {
        return Create4SquaresPage();
    }
}
