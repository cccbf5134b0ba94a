using System.Collections.Generic;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// 自定义处理每个产品的方法，无需关心处理逻辑
    /// </summary>
    public delegate Task<bool> CustomeFunc<T>(IEnumerable<T> products);
}
