namespace Product.B2B.EvreRix
{
    /// <summary>
    /// The EvreRix edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "EvreRix";

        public override string ProductTypeName => "Product.B2B.EvreRix.Product";

        public override string ProductId => "WeldalioB2BEvreRix";
    }
}
