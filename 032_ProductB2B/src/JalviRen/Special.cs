/*
 * Holds the entry point and product descriptor for this build. RunInstance hands a new application
 * and a new Product to RunProduct. Product gives its base an InstanceFactory, which creates the
 * product's page and configuration objects. DisplayName reads the static ProductName from the
 * application class.
 */
using Autofac;
using static Weldalio.NanoApps.LegacyPages.TabNames;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.JalviRen
{
  public class ApplicationSpecial : B2BApplication
  {
    public static void RunInstance()
    {
      RunProduct(new ApplicationSpecial(), new Product());
    }

    public static string ProductName
    {
      get
      {
        return "中邮证券远航版";
      }
    }

    /// <summary>
    /// The returned string matches the namespace-qualified name of the Product class declared
    /// below.
    /// </summary>
    public override string ProductTypeName
    {
      get { return "Product.B2B.JalviRen.Product"; }
    }

    public override string ProductId
    {
      get
      {
        return "WeldalioB2BJalviRen";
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
