using System;

namespace Flight.Base
{
    /// <summary>
    /// 资金账户
    /// </summary>
    public class AssetInfo
    {
        /// <summary>币种</summary>
        public Currency Currency { get; set; }
        /// <summary>上日权益</summary>
        public double PreBalance { get; set; }
        /// <summary>当前权益</summary>
        public double CurrentBalance { get; set; }
        /// <summary>可用资金</summary>
        public double Available { get; set; }
        /// <summary>可取资金</summary>
        public double Withdraw { get; set; }
        /// <summary>入金</summary>
        public double InBalance { get; set; }
        /// <summary>出金</summary>
        public double OutBalance { get; set; }
        /// <summary>平仓盈亏</summary>
        public double CloseProfit { get; set; }
        /// <summary>持仓盈亏</summary>
        public double DropIncome { get; set; }
        /// <summary>手续费</summary>
        public double Commission { get; set; }
        /// <summary>冻结手续费</summary>
        public double FrozenCommission { get; set; }
        /// <summary>占用保证金</summary>
        public double Margin { get; set; }
        /// <summary>冻结保证金</summary>
        public double FrozenMargin { get; set; }
        /// <summary>冻结资金</summary>
        public double FrozenBalance { get; set; }
    }

    /// <summary>
    /// 持仓（按合约和方向汇总）
    /// </summary>
    public class PositionInfo
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public PosSide PosSide { get; set; }
        /// <summary>总持仓</summary>
        public int Position { get; set; }
        /// <summary>今仓</summary>
        public int TodayPositon { get; set; }
        /// <summary>冻结数量</summary>
        public int Frozen { get; set; }
        /// <summary>今仓可平数量</summary>
        public int TodayEnablePosition { get; set; }
        /// <summary>占用保证金</summary>
        public double Margin { get; set; }
        /// <summary>开仓均价</summary>
        public double OpenAvgPrice { get; set; }
        /// <summary>持仓均价</summary>
        public double HoldAvgPrice { get; set; }
        /// <summary>盯市持仓盈亏</summary>
        public double DropIncome { get; set; }
        /// <summary>浮动盈亏</summary>
        public double DropIncomeFloat { get; set; }
        /// <summary>市值</summary>
        public double MarketValue { get; set; }
    }

    /// <summary>
    /// 委托
    /// </summary>
    public class OrderInfo
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public OrderSide OrderSide { get; set; }
        public Offset Offset { get; set; }
        /// <summary>委托类型</summary>
        public string OrderType { get; set; }
        public double Price { get; set; }
        /// <summary>委托数量</summary>
        public int Quantity { get; set; }
        /// <summary>成交数量</summary>
        public int Filled { get; set; }
        public OrderStatus Status { get; set; }
        /// <summary>状态说明（废单原因等）</summary>
        public string Note { get; set; }
        public DateTime OrderTime { get; set; }
        public string OrderID { get; set; }
        /// <summary>确认编号</summary>
        public string ComfirmID { get; set; }
    }

    /// <summary>
    /// 成交
    /// </summary>
    public class TradeInfo
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public OrderSide OrderSide { get; set; }
        public Offset Offset { get; set; }
        public double Price { get; set; }
        public int Volume { get; set; }
        public DateTime ExecutionTime { get; set; }
        /// <summary>平仓盈亏</summary>
        public double CloseProfit { get; set; }
        /// <summary>手续费</summary>
        public double Fee { get; set; }
        public string OrderID { get; set; }
        /// <summary>成交编号</summary>
        public string ExecutionID { get; set; }
        public string ConfirmID { get; set; }
    }

    /// <summary>
    /// 历史成交明细
    /// </summary>
    public class TransactionInfo : TradeInfo
    {
    }

    /// <summary>
    /// 合约
    /// </summary>
    public class ContractInfo
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public string ContractName { get; set; }
        public ProductClass ProductClass { get; set; }
        /// <summary>品种代码: the letters the contract's instrument id begins with</summary>
        public string VarietyCode => new Jalsavan.Sdk.Code_F(Symbol).GetVarietyCode();
        /// <summary>合约乘数</summary>
        public int Lots { get; set; }
        /// <summary>最小变动价位</summary>
        public double PricStep { get; set; }
        public double LongMarginRatio { get; set; }
        public double ShortMarginRatio { get; set; }
        /// <summary>创建日期 yyyyMMdd</summary>
        public int CreateDate { get; set; }
        /// <summary>上市日期 yyyyMMdd</summary>
        public int OpenDate { get; set; }
        /// <summary>到期日期 yyyyMMdd</summary>
        public int ExpireDate { get; set; }
        /// <summary>开始交割日 yyyyMMdd</summary>
        public int StartDelivDate { get; set; }
        /// <summary>结束交割日 yyyyMMdd</summary>
        public int EndDelivDate { get; set; }
    }

    /// <summary>
    /// 合约手续费率
    /// </summary>
    public class ContractCommision
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public double OpenRatioByMoney { get; set; }
        public double OpenRatioByVolume { get; set; }
        public double CloseRatioByMoney { get; set; }
        public double CloseRatioByVolume { get; set; }
        public double CloseTodayRatioByMoney { get; set; }
        public double CloseTodayRatioByVolume { get; set; }
    }

    /// <summary>
    /// 合约保证金率
    /// </summary>
    public class ContractMargin
    {
        public Exchange_F Exchange { get; set; }
        public string Symbol { get; set; }
        public double LongMarginRatioByMoney { get; set; }
        public double ShortMarginRatioByMoney { get; set; }
    }

    /// <summary>
    /// 银期签约银行
    /// </summary>
    public class ContractBank
    {
        public string BankID { get; set; }
        public string BankName { get; set; }
        public string BankAccount { get; set; }
    }

    /// <summary>
    /// 银期转账流水
    /// </summary>
    public class TransferSerial
    {
        public TransferType TransferType { get; set; }
        public DateTime TradeTime { get; set; }
        public string BankID { get; set; }
        public string BankName { get; set; }
        public string BankAccount { get; set; }
        public double TradeAmount { get; set; }
        /// <summary>平台流水号</summary>
        public string PlateSerialID { get; set; }
        public EntrustStatus EntrustStatus { get; set; }
        public int ErrorNo { get; set; }
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// 经纪公司交易参数
    /// </summary>
    public class BrokerTradingParams
    {
        public ProfitAlgorithm ProfitAlgorithm { get; set; }
    }

    /// <summary>
    /// 保证金监控中心账户令牌
    /// </summary>
    public class CFMMCTradingAccount
    {
    }

    /// <summary>
    /// 交易通知消息
    /// </summary>
    public class TradeMsg
    {
    }

    /// <summary>
    /// 交易账号：公司、柜台与资金账号
    /// </summary>
    public class BrokerAccount
    {
        public string CompanyID { get; set; }
        public int CounterID { get; set; }
        public string AccountID { get; set; }
    }
}
