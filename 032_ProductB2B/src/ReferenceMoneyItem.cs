/*
 * Takes the reference profit string from a good reply, or empty if absent; a bad reply leaves it
 * null.
 */
using Weldalio.Sdk;

namespace Product.B2B;

public class ReferenceMoneyItem : IntradeResponseItem<ReferenceMoneyReplyData>
{
    /// <summary>
    /// 可盈亏金额
    /// </summary>
    public string ReferenceMoney;

    public ReferenceMoneyItem(IntradeResponse rsp) : base(rsp)
    {
        if (IsBad)
        {
            return;
        }
        ReferenceMoney = Data?.ReferenceMoney ?? string.Empty;
    }
}
