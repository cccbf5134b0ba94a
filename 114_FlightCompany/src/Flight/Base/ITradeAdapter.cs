using System;
using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// 交易通道连接配置
    /// </summary>
    public class TradeAdapterCfg
    {
        /// <summary>交易地址</summary>
        public string Address { get; set; }
        /// <summary>经纪公司代码</summary>
        public string BrokerID { get; set; }
        /// <summary>资金账号</summary>
        public string BrokerAccount { get; set; }
        /// <summary>交易密码</summary>
        public string Password { get; set; }
        /// <summary>内部用户（写详细日志）</summary>
        public bool IsInnerUser { get; set; }
        /// <summary>盈亏计算方式，登录后由通道查询得到</summary>
        public ProfitAlgorithm ProfitAlgorithm { get; set; }
    }

    /// <summary>
    /// 交易通道：每种柜台一个实现，负责登录、查询、报撤单、银期转账和结算。
    /// </summary>
    public interface ITradeAdapter : IDisposable
    {
        TradeAdapterCfg AdapterCfg { get; set; }

        /// <summary>API连接成功</summary>
        event Action<string> OnConnected;
        /// <summary>API连接断开</summary>
        event Action<string> OnDisConnected;
        /// <summary>委托变更</summary>
        event Action<OrderInfo> OnOrderChanged;
        /// <summary>成交变更</summary>
        event Action<TradeInfo> OnTradeChanged;
        /// <summary>发生错误，InvalidAccount 需要重新登录</summary>
        event Action<TradeErrorType, string> OnError;
        /// <summary>合约列表和交易规则初始化完成（true）或失败（false）</summary>
        event Action<bool> HasInited;
        /// <summary>银转期、期转银完成后触发</summary>
        event Action OnBankBrokerChanged;
        event Action<TradeMsg> Notify;

        ResultInfo Init();
        void Connect();
        void Stop();

        ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg);
        ResultInfo<AssetInfo> GetAssestInfo();
        ResultInfo<List<OrderInfo>> GetOrderInfo();
        ResultInfo<List<PositionInfo>> GetPositionInfo();
        ResultInfo<List<TradeInfo>> GetTradeInfo();
        ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg);
        ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg);
        ResultInfo<List<string>> GetNoticeInfo();

        ResultInfo<string> SendOrder(SendOrderArg arg);
        ResultInfo CancelOrder(CancelOrderArg arg);

        ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg);
        ResultInfo<List<ContractBank>> GetContractBanks();
        ResultInfo<double> GetBankBalance(GetBankBalanceArg arg);
        ResultInfo ReqBankToBroker(BankBrokerTransferArg arg);
        ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg);

        ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg);
        ResultInfo<int> GetSettlementInfoConfirm();
        ResultInfo SettlementInfoConfirm();
        ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken();

        ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg);
        ResultInfo ModifyUserPassword(ModifyPasswordArg arg);
        ResultInfo<BrokerTradingParams> QryBrokerTradingParams();
    }
}
