using Weldalio.Common;
using System.Net.NetworkInformation;

namespace Product.B2B.SydeNo
{
    public class Product : B2BProduct
    {
        /// <summary>
        /// Every page the product builds comes from the SydeNo InstanceFactory passed in here.
        /// </summary>
        public Product() : base(new InstanceFactory())
        {
        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
