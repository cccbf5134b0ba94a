/*
 * Starts a second edition with its own name and product id, built on another edition's parts.
 * Constructing its Product also sets the static AuthCenterB2BManager.AuthCenterSpecial, so the
 * last Product constructed decides that shared value.
 */
namespace Product.B2B.NormeVikZhuanYeBan;

/// <summary>
/// Second edition. It reuses the EvriZo factory rather than this namespace's factory.
/// </summary>
public class ApplicationSpecial : B2BApplication {
    public static void RunInstance() => B2BApplication.RunProduct(new ApplicationSpecial(), new Product());

    public static string ProductName => "双子星非集中柜台版";
    public override string ProductTypeName => "Product.B2B.NormeVikZhuanYeBan.Product";
    public override string ProductId => "WeldalioB2BNormeVikZhuanYeBan";
}

public class Product : B2BProduct {
    public Product() : base(new global::Product.B2B.EvriZo.InstanceFactory()) {
        AuthCenterB2BManager.AuthCenterSpecial = new global::Product.B2B.EvriZo.AuthCenterSpecial();
    }

    public override string DisplayName => ApplicationSpecial.ProductName;
}
