
/*
 * Adds nothing to IwencaiTagPages; InstanceFactory sets its Name to IwencaiPage.
 */
namespace Product.B2B.ZalvoVel;

internal class IwencaiTagPagesSpecial : IwencaiTagPages
{
}
