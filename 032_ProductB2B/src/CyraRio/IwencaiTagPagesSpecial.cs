/*
 * Iwencai tag pages for the CyraRio edition, unchanged from IwencaiTagPages.
 */
namespace Product.B2B.CyraRio
{
    class IwencaiTagPagesSpecial : IwencaiTagPages
    {
    }
}
