/*
 * Thin subclass of the legacy quotation layout that only forwards its parent Grid.
 */
using System.Windows.Controls;

namespace Product.B2B
{
    public class quotationlayout : Weldalio.NanoApps.LegacyPages.quotationlayout
    {
        public quotationlayout(Grid parentGrid) : base(parentGrid)
        {
        }
    }
}
