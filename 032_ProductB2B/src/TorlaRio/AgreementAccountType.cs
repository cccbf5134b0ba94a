/*
 * Agreement account kinds numbered 1 to 9 in order. With no zero member,
 * default(AgreementAccountType) matches no named value.
 */
namespace Product.B2B.TorlaRio
{
    /// <summary>
    /// 协议账户类型
    /// </summary>
    public enum AgreementAccountType
    {
        YHH = 1,
        JZJYZH = 2,
        LRZH = 3,
        QQZH = 4,
        JZGDZH = 5,
        LRGDZH = 6,
        EZH = 7,
        SBH = 8,
        JISU = 9
    }
}
