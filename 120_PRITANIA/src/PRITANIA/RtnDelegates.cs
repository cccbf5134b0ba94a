/*
 * Declares callback signatures that each receive one trade or trading-notice record.
 */
namespace PRITANIA
{
    public delegate void RtnTrade(ThostFtdcTradeField pTrade);
    public delegate void RtnTradingNotice(ThostFtdcTradingNoticeInfoField pTradingNoticeInfo);
}
