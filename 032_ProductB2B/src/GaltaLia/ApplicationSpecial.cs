/*
 * Starts the GaltaLia product: RunInstance hands a new ApplicationSpecial and a new Product to
 * RunProduct, and Product reads ProductName as its display name.
 */
using Weldalio.Sdk;

namespace Product.B2B.GaltaLia
{
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            RunProduct(new ApplicationSpecial(), new Product());
        }
        public static string ProductName => "garberex";
        public override string ProductTypeName => "Product.B2B.GaltaLia.Product";
        public override string ProductId => "WeldalioB2BGaltaLia";
    }
}
