/*
 * Ties this product to its InstanceFactory and reports its display name.
 */
namespace Product.B2B.DorvaNo
{
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory())
        {
        }
        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
