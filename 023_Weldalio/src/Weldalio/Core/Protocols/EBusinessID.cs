namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The V1 requests' business subtypes (a head's nSubType), beside those the V1 requests give as
    /// numbers (1, 2, 3, 9, 15, 0x20).
    /// </summary>
    public enum EBusinessID : short
    {
        A_BIZ_REQ_GET_RISK = 4,
        A_BIZ_REQ_HISTORY_CANDLE_EXTEND = 5,
        B_1880_REQUEST_TREND = 6,
        B_1880_REQUEST_SNAPSHOOT = 7,
        B_1880_REQUEST_TRADE_HISTORY = 8,
        B_1880_REQUEST_REETIME_Ex = 10,
    }
}
