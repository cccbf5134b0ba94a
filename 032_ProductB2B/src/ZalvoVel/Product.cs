/*
 * ZalvoVel product entry: B2BProduct built with this namespace's InstanceFactory, displaying
 * ApplicationSpecial.ProductName.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.ZalvoVel
{
    public class Product : B2BProduct
    {
        public Product() : base(new InstanceFactory())
        {

        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
