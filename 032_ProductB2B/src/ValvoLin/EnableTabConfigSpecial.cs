/*
 * Tab configuration for this product with no overrides; the factory returns it, so the base
 * settings apply.
 */
namespace Product.B2B.ValvoLin
{
  internal class EnableTabConfigSpecial : EnableTabConfig
  {
  }
}
