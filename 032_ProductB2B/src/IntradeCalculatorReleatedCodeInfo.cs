using Weldalio.Core;
using System.Collections.Generic;

namespace Product.B2B;

/// <summary>
/// Groups the fields and securities a calculation depends on.
/// </summary>
public class IntradeCalculatorReleatedCodeInfo
{
    /// <summary>
    /// 使用到的field
    /// </summary>
    public ICollection<Field> Fields;
    /// <summary>
    /// 涉及到的证券
    /// </summary>
    public ICollection<Security> Securities;
}
