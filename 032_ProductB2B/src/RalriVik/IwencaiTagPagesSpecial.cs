/*
 * Derives a product-specific tag-pages class that adds nothing to its base.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.RalriVik;

internal class IwencaiTagPagesSpecial : IwencaiTagPages
{
}
