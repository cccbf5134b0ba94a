/*
 * Builds LorveRel from its InstanceFactory, then assigns ImportSpecial to
 * ImportUtility.ImportProject, replacing whatever it held. It reports
 * ApplicationSpecial.ProductName as the display name.
 */
using Weldalio.Core;
namespace Product.B2B.LorveRel
{
    public class Product : B2BProduct
    {
        public Product () : base (new InstanceFactory ())
        {
            ImportUtility.ImportProject = new ImportSpecial ();
        }
        public override string DisplayName {
            get {
                return ApplicationSpecial.ProductName;
            }
        }
    }
}
