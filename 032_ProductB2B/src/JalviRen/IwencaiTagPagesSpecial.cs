/*
 * Subclass of the Iwencai tag pages with no overrides, so the base behaviour applies unchanged.
 */
namespace Product.B2B.JalviRen
{
  internal class IwencaiTagPagesSpecial : IwencaiTagPages
  {
  }
}
