/*
 * Reads the tradeable buy quantity from a count reply; CanBidCount stays null when the reply is
 * missing, blank or not an integer.
 */
using Weldalio.Sdk;

namespace Product.B2B;

public class OperationCountInfoItem : IntradeResponseItem<OperationCountReplyData>
{
    /// <summary>
    /// 可买数量
    /// </summary>
    public int? CanBidCount;

    public OperationCountInfoItem(IntradeResponse rsp) : base(rsp)
    {
        if (Data != null)
        {
            if (!string.IsNullOrWhiteSpace(Data?.Valvol) && int.TryParse(Data.Valvol, out int canbid))
            {
                CanBidCount = canbid;
            }
        }
    }
}
