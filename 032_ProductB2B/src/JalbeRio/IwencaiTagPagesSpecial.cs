/*
 * JalbeRio Iwencai tag pages, unchanged from IwencaiTagPages.
 */
namespace Product.B2B.JalbeRio
{
	class IwencaiTagPagesSpecial : IwencaiTagPages
	{
	}
}
