namespace Product.B2B.RalriVik
{
    /// <summary>
    /// The RalriVik edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "RalriVik";

        public override string ProductTypeName => "Product.B2B.RalriVik.Product";

        public override string ProductId => "WeldalioB2BRalriVik";
    }
}
