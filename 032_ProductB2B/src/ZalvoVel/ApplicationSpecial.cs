namespace Product.B2B.ZalvoVel
{
    /// <summary>
    /// The ZalvoVel edition, which its launcher (010) starts.
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "ZalvoVel";

        public override string ProductTypeName => "Product.B2B.ZalvoVel.Product";

        public override string ProductId => "WeldalioB2BZalvoVel";
    }
}
