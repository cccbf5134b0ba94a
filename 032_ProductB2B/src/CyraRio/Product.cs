namespace Product.B2B.CyraRio
{
    /// <summary>
    /// The CyraRio edition's product: the base product made with the edition's instance factory.
    /// </summary>
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory())
        {
        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
