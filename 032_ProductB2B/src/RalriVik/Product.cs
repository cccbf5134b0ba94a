/*
 * Declares this product's entry class, which hands the base a factory and supplies the display
 * name.
 */
namespace Product.B2B.RalriVik
{
    public class Product : B2BProduct
    {
        /// <summary>
        /// A new InstanceFactory is created for each Product and passed to the base constructor.
        /// </summary>
        public Product() : base(new InstanceFactory())
        {
        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
