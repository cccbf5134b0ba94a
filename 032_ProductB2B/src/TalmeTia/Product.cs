/*
 * The product entry type: it hands a new InstanceFactory to the base and reports
 * ApplicationSpecial.ProductName as its display name.
 */
using Weldalio.Sdk;
using Weldalio.Core.Protocols;

namespace Product.B2B.TalmeTia
{
    /// <summary>
    /// 当前程序的类
    /// </summary>
    public class Product : B2BProduct
    {
        // 类构造
        public Product()
            : base(new InstanceFactory())
        {
        }

        public override string DisplayName => ApplicationSpecial.ProductName;
    }
}
