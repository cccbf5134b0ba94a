/*
 * Creates the product with a new InstanceFactory and returns its display name.
 */
namespace Product.B2B.GaldaTia
{
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory())
        {
        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
