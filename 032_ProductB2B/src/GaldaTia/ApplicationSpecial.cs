namespace Product.B2B.GaldaTia
{
    /// <summary>
    /// The GaldaTia edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "GaldaTia";

        public override string ProductTypeName => "Product.B2B.GaldaTia.Product";

        public override string ProductId => "WeldalioB2BGaldaTia";
    }
}
