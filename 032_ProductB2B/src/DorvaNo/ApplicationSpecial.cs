namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// The DorvaNo edition, which a launcher starts by this class's name (its Product names it; it is not in
    /// 052's Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "DorvaNo";

        public override string ProductTypeName => "Product.B2B.DorvaNo.Product";

        public override string ProductId => "WeldalioB2BDorvaNo";
    }
}
