/*
 * Defines this edition's entry point. RunInstance starts the shared product runner with a new
 * ApplicationSpecial and a Product whose base gets this namespace's InstanceFactory and whose
 * display name is ProductName.
 */
namespace Product.B2B.FenviVio
{
	public class ApplicationSpecial : B2BApplication
	{
		public static void RunInstance()
		{
			RunProduct(new ApplicationSpecial(), new Product());
		}

		public static string ProductName => "示例证券远航版";

		public override string ProductTypeName { get; } = "Product.B2B.FenviVio.Product";

		public override string ProductId => "WeldalioB2BFenviVio";
	}

	public class Product : B2BProduct
	{
		public Product()
			: base(new InstanceFactory())
		{
		}

		public override string DisplayName => ApplicationSpecial.ProductName;
	}
}
