/*
 * Adds only an empty constructor to IwencaiTagPages.
 */
namespace Product.B2B.LorveRel
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        public IwencaiTagPagesSpecial () { }
    }
}
