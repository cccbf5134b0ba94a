/*
 * Declares this product's Iwencai tag pages type, unchanged from its base.
 */
namespace Product.B2B.DorvaNo
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {

    }

}
