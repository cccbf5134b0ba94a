/*
 * Defines an application that starts itself through the inherited RunProduct, and a product that
 * takes its display name from that application and gives its EvriZo factory an about-logo path.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Product.B2B.EvriZoVip
{
    /// <summary>
    /// Product B2B Application. 
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        public static void RunInstance()
        {
            // A new instance is passed to the base RunProduct.
            RunProduct(new ApplicationSpecial());
        }

        public static string ProductName
        {
            get
            {
                return "双子星专业柜台版";
            }
        }

        public override string ProductTypeName => "Product.B2B.EvriZoVip.Product";

        public override string ProductId => "WeldalioB2BEvriZoVip";
    }

    /// <summary>
    /// Product B2B Product.
    /// </summary>
    public class Product : B2BProduct
    {
        /// <summary>
        /// The EvriZo factory given to the base is cast back here to set its logo path, resolved
        /// under ProductRes.
        /// </summary>
        public Product() : base(new EvriZo.InstanceFactory())
        {
            (InstanceFactory as EvriZo.InstanceFactory).AboutLogoKey = Utility.Instance.GetPath(@"ProductRes/about.png");
        }
        /// <summary>
        /// Reuses the static ProductName, so application and product report the same text.
        /// </summary>
        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
