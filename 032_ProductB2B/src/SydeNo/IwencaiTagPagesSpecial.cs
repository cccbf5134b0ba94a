
/*
 * Subclasses IwencaiTagPages for SydeNo; the factory sets its Name after construction.
 */
namespace Product.B2B.SydeNo
{
    class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        public IwencaiTagPagesSpecial()
        {

        }
    }
}
