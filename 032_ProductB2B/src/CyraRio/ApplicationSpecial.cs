namespace Product.B2B.CyraRio
{
    /// <summary>
    /// The CyraRio edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "CyraRio";

        public override string ProductTypeName => "Product.B2B.CyraRio.Product";

        public override string ProductId => "WeldalioB2BCyraRio";
    }
}
