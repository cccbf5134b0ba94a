/*
 * Empty IwencaiTagPages subclass, so the base class's selected tabs apply.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.ZalvoTro
{
    class IwencaiTagPagesSpecial: IwencaiTagPages
    {
    }
}
