namespace Product.B2B.DalteNo
{
    /// <summary>
    /// The DalteNo edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "DalteNo";

        public override string ProductTypeName => "Product.B2B.DalteNo.Product";

        public override string ProductId => "WeldalioB2BDalteNo";
    }
}
