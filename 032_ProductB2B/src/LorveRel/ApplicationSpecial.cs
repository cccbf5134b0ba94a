namespace Product.B2B.LorveRel
{
    /// <summary>
    /// The LorveRel edition, which the B2B launcher starts by this class's name (Program.AppList).
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "LorveRel";

        public override string ProductTypeName => "Product.B2B.LorveRel.Product";

        public override string ProductId => "WeldalioB2BLorveRel";
    }
}
