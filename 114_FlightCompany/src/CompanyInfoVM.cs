#region

using Flight.va;

#endregion

namespace Flight.Company
{
    /// <summary>
    /// BrokerID starts with a preset value unless a caller sets it. Both addresses start null.
    /// </summary>
    public class CompanyInfoVM
    {
        public string CompanyID { get; set; }
        /// <summary>
        /// 交易经纪商代码
        /// </summary>
        public string BrokerID { get; set; } = vb.A();
        /// <summary>
        /// 交易IP
        /// </summary>
        public string TradeIP { get; set; }
        /// <summary>
        /// 行情IP
        /// </summary>
        public string QuoteIP { get; set; }
    }
}
