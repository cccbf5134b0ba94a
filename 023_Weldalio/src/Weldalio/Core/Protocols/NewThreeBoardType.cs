/*
 * Board type codes; Unknow is zero, and the others are fixed, non-consecutive values.
 */
namespace Weldalio.Core.Protocols
{
    public enum NewThreeBoardType
    {
        Unknow = 0,
        ListedCompany = 84,
        LiangWangQuit = 66,
        Options = 79,
        NumberLimit200 = 80,
        IssuingTransaction = 70,
        Other = 82,
    }
}
