/*
 * IwencaiTagPages subclass that adds no members, so base behaviour applies.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.LorroZa
{
	internal class IwencaiTagPagesSpecial : IwencaiTagPages
	{
	}
}
