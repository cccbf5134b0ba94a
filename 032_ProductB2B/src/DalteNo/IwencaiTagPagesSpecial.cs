/*
 * Gives this product its own Iwencai tag pages type with no overrides.
 */
namespace Product.B2B.DalteNo
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
    }

}
