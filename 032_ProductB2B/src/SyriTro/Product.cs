/*
 * Builds SyriTro by handing a new InstanceFactory to B2BProduct, and reports
 * ApplicationSpecial.ProductName as its display name.
 */
namespace Product.B2B.SyriTro
{
    public class Product : B2BProduct
    {
        public Product () : base (new InstanceFactory ())
        {
        }
        public override string DisplayName {
            get {
                return ApplicationSpecial.ProductName;
            }
        }
    }
}
