/*
 * Holds the entry point and product descriptor for this build. RunInstance hands a new application
 * and a new Product to RunProduct, and Product gives its base an InstanceFactory for the product's
 * page and configuration objects. Initialize keeps the base container setup and adds a singleton
 * that maps ProductConfigService to ValvoLinProductConfig.
 */
using Weldalio.Context;
using Autofac;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace Product.B2B.ValvoLin
{
  public class ApplicationSpecial : B2BApplication
  {
    public static void RunInstance()
    {
      RunProduct(new ApplicationSpecial(), new Product());
    }

    protected override void Initialize(ContainerBuilder collection)
    {
      base.Initialize(collection);
      // Code that resolves ProductConfigService from this container gets ValvoLinProductConfig,
      // with its guest name list.
      collection.AddSingleton<ProductConfigService, ValvoLinProductConfig>();
    }

    public static string ProductName
    {
      get
      {
        return "中银证券远航版";
      }
    }

    public override string ProductTypeName
    {
      get { return "Product.B2B.ValvoLin.Product"; }
    }

    public override string ProductId
    {
      get
      {
        return "WeldalioB2BValvoLin";
      }
    }
  }


  public class Product : B2BProduct
  {
    public Product()
      : base(new InstanceFactory())
    { }

    public override string DisplayName
    {
      get
      {
        return ApplicationSpecial.ProductName;
      }
    }
  }
}
