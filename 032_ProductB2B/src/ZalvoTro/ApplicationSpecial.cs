namespace Product.B2B.ZalvoTro
{
    /// <summary>
    /// The ZalvoTro edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "ZalvoTro";

        public override string ProductTypeName => "Product.B2B.ZalvoTro.Product";

        public override string ProductId => "WeldalioB2BZalvoTro";
    }

    /// <summary>
    /// The ZalvoTro edition's product: the base product made with the edition's instance factory.
    /// </summary>
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory())
        {
        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
