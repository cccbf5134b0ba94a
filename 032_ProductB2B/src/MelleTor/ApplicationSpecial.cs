namespace Product.B2B.MelleTor
{
    /// <summary>
    /// The MelleTor edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "MelleTor";

        public override string ProductTypeName => "Product.B2B.MelleTor.Product";

        public override string ProductId => "WeldalioB2BMelleTor";
    }
}
