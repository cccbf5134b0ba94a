
/*
 * Subclasses the tag pages type without adding or overriding any member.
 */
namespace Product.B2B.TalmeTia
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
    }
}
