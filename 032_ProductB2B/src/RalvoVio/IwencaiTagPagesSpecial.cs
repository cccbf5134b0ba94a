/*
 * Iwencai tag pages subclass with no members of its own.
 */
namespace Product.B2B.RalvoVio
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
    }
}
