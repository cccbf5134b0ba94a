namespace Product.B2B.ZenriZo
{
    /// <summary>
    /// The ZenriZo edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "ZenriZo";

        public override string ProductTypeName => "Product.B2B.ZenriZo.Product";

        public override string ProductId => "WeldalioB2BZenriZo";
    }
}
