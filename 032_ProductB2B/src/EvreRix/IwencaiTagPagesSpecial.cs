/*
 * Adds nothing to IwencaiTagPages; the factory gives it the PageNames.IwencaiPage name.
 */
namespace Product.B2B.EvreRix
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {

    }
}
