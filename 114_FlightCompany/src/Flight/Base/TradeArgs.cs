namespace Flight.Base
{
    /// <summary>下单参数</summary>
    public class SendOrderArg
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public OrderSide OrderSide { get; set; }
        public Offset Offset { get; set; }
        public double Price { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>撤单参数</summary>
    public class CancelOrderArg
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public string OrderID { get; set; }
    }

    /// <summary>查合约参数，Symbol 为空时查全部</summary>
    public class GetContractArg
    {
        public ProductClass ProductClass { get; set; }
        public string Symbol { get; set; }
    }

    /// <summary>查手续费率参数</summary>
    public class GetContractCommisionArg
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
    }

    /// <summary>查保证金率参数</summary>
    public class GetContractMarginArg
    {
        public string Symbol { get; set; }
    }

    /// <summary>查转账流水参数</summary>
    public class GetTransferSerialArg
    {
        public string BankID { get; set; }
    }

    /// <summary>查银行余额参数</summary>
    public class GetBankBalanceArg
    {
        public string BankID { get; set; }
        /// <summary>资金密码</summary>
        public string FundPassword { get; set; }
        /// <summary>银行密码</summary>
        public string BankPassword { get; set; }
    }

    /// <summary>银期转账参数</summary>
    public class BankBrokerTransferArg : GetBankBalanceArg
    {
        /// <summary>转账金额</summary>
        public double TradeAmount { get; set; }
    }

    /// <summary>查结算单参数</summary>
    public class GetSettlementInfoArg
    {
        /// <summary>交易日 yyyyMMdd</summary>
        public int TradingDay { get; set; }
    }

    /// <summary>修改密码参数</summary>
    public class ModifyPasswordArg
    {
    }
}
