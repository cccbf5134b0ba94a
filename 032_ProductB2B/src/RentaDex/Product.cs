/*
 * Builds the product around a new InstanceFactory and shows ApplicationSpecial.ProductName.
 */
using Weldalio.Sdk;

namespace Product.B2B.RentaDex
{
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory()) { }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
