namespace Product.B2B.CyriVio
{
    /// <summary>
    /// The CyriVio edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "CyriVio";

        public override string ProductTypeName => "Product.B2B.CyriVio.Product";

        public override string ProductId => "WeldalioB2BCyriVio";
    }
}
