/*
 * Startup entry for RentaDex: RunInstance hands this application and a new Product to
 * B2BApplication.RunProduct, and ProductTypeName names that Product class.
 */
using Weldalio.Sdk;

namespace Product.B2B.RentaDex
{
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            B2BApplication.RunProduct(new ApplicationSpecial(), new Product());
        }

        public static string ProductName => "示例券商远航版";

        public override string ProductTypeName => "Product.B2B.RentaDex.Product";

        public override string ProductId => "WeldalioB2BRentaDex";
    }
}
