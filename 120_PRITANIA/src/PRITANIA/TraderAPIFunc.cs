using System.Runtime.InteropServices;

namespace PRITANIA
{
    /// <summary>
    /// 用户登录应答
    /// </summary>
    /// <param name="pRspUserLogin"> 用户登录应答</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspUserLogin(ThostFtdcRspUserLoginField pRspUserLogin, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 用户退出应答
    /// </summary>
    /// <param name="pUserLogout"> 用户登出</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspUserLogout(ThostFtdcUserLogoutField pUserLogout, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 客户端认证应答
    /// </summary>
    /// <param name="pRspAuthenticateField"> 客户端认证应答</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspAuthenticate(ThostFtdcRspAuthenticateField pRspAuthenticateField, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 用户口令更新应答
    /// </summary>
    /// <param name="pUserPasswordUpdate"> 用户口令变更</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspUserPasswordUpdate(ThostFtdcUserPasswordUpdateField pUserPasswordUpdate, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 资金账户口令更新应答
    /// </summary>
    /// <param name="pTradingAccountPasswordUpdate"> 资金账户口令变更</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspTradingAccountPasswordUpdate(ThostFtdcTradingAccountPasswordUpdateField pTradingAccountPasswordUpdate, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 投资者结算结果确认应答
    /// </summary>
    /// <param name="pSettlementInfoConfirm"> 投资者结算结果确认信息</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspSettlementInfoConfirm(ThostFtdcSettlementInfoConfirmField pSettlementInfoConfirm, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 查询最大报单数量应答
    /// </summary>
    /// <param name="pQueryMaxOrderVolume"> 查询最大报单数量</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQueryMaxOrderVolume(ThostFtdcQueryMaxOrderVolumeField pQueryMaxOrderVolume, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询银期签约关系应答
    /// </summary>
    /// <param name="pAccountregister"> 银期签约关系</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryAccountregister(ThostFtdcAccountregisterField pAccountregister, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询经纪公司交易算法应答
    /// </summary>
    /// <param name="pBrokerTradingAlgos"> 经纪公司交易算法</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryBrokerTradingAlgos(ThostFtdcBrokerTradingAlgosField pBrokerTradingAlgos, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询经纪公司交易参数应答
    /// </summary>
    /// <param name="pBrokerTradingParams"> 经纪公司交易参数</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryBrokerTradingParams(ThostFtdcBrokerTradingParamsField pBrokerTradingParams, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询保证金监管系统经纪公司资金账户密钥应答
    /// </summary>
    /// <param name="pCFMMCTradingAccountKey"> 资金账户密钥</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryCFMMCTradingAccountKey(ThostFtdcCFMMCTradingAccountKeyField pCFMMCTradingAccountKey, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询签约银行应答
    /// </summary>
    /// <param name="pContractBank"> 签约银行</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryContractBank(ThostFtdcContractBankField pContractBank, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询行情应答
    /// </summary>
    /// <param name="pDepthMarketData"> 深度行情</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryDepthMarketData(ThostFtdcDepthMarketDataField pDepthMarketData, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询仓单折抵信息应答
    /// </summary>
    /// <param name="pEWarrantOffset"> 仓单折抵信息</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryEWarrantOffset(ThostFtdcEWarrantOffsetField pEWarrantOffset, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询交易所应答
    /// </summary>
    /// <param name="pExchange"> 交易所</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryExchange(ThostFtdcExchangeField pExchange, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询合约应答
    /// </summary>
    /// <param name="pInstrument"> 合约</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInstrument(ThostFtdcInstrumentField pInstrument, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询合约手续费率应答
    /// </summary>
    /// <param name="pInstrumentCommissionRate"> 合约手续费率</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInstrumentCommissionRate(ThostFtdcInstrumentCommissionRateField pInstrumentCommissionRate, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询合约保证金率应答
    /// </summary>
    /// <param name="pInstrumentMarginRate"> 合约保证金率</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInstrumentMarginRate(ThostFtdcInstrumentMarginRateField pInstrumentMarginRate, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者应答
    /// </summary>
    /// <param name="pInvestor"> 投资者</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInvestor(ThostFtdcInvestorField pInvestor, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者组合开仓持仓应答
    /// </summary>
    /// <param name="pInvestorPositionCombineDetail"> 投资者组合持仓明细</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInvestorOpenCombinePosition(ThostFtdcInvestorPositionCombineDetailField pInvestorPositionCombineDetail, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者开仓持仓应答
    /// </summary>
    /// <param name="pInvestorPositionDetail"> 投资者持仓明细</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInvestorOpenPosition(ThostFtdcInvestorPositionDetailField pInvestorPositionDetail, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者持仓应答
    /// </summary>
    /// <param name="pInvestorPosition"> 投资者持仓</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInvestorPosition(ThostFtdcInvestorPositionField pInvestorPosition, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者组合持仓明细应答
    /// </summary>
    /// <param name="pInvestorPositionCombineDetail"> 投资者组合持仓明细</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInvestorPositionCombineDetail(ThostFtdcInvestorPositionCombineDetailField pInvestorPositionCombineDetail, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者持仓明细应答
    /// </summary>
    /// <param name="pInvestorPositionDetail"> 投资者持仓明细</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryInvestorPositionDetail(ThostFtdcInvestorPositionDetailField pInvestorPositionDetail, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询客户通知应答
    /// </summary>
    /// <param name="pNotice"> 客户通知</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryNotice(ThostFtdcNoticeField pNotice, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询报单应答
    /// </summary>
    /// <param name="pOrder"> 报单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryOrder(ThostFtdcOrderField pOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询预埋单应答
    /// </summary>
    /// <param name="pParkedOrder"> 预埋单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryParkedOrder(ThostFtdcParkedOrderField pParkedOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询预埋撤单应答
    /// </summary>
    /// <param name="pParkedOrderAction"> 预埋撤单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryParkedOrderAction(ThostFtdcParkedOrderActionField pParkedOrderAction, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询投资者结算结果应答
    /// </summary>
    /// <param name="pSettlementInfo"> 投资者结算结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQrySettlementInfo(ThostFtdcSettlementInfoField pSettlementInfo, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询结算信息确认应答
    /// </summary>
    /// <param name="pSettlementInfoConfirm"> 投资者结算结果确认信息</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQrySettlementInfoConfirm(ThostFtdcSettlementInfoConfirmField pSettlementInfoConfirm, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询成交应答
    /// </summary>
    /// <param name="pTrade"> 成交</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTrade(ThostFtdcTradeField pTrade, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询资金账户应答
    /// </summary>
    /// <param name="pTradingAccount"> 资金账户</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTradingAccount(ThostFtdcTradingAccountField pTradingAccount, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询交易编码应答
    /// </summary>
    /// <param name="pTradingCode"> 交易编码</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTradingCode(ThostFtdcTradingCodeField pTradingCode, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询交易通知应答
    /// </summary>
    /// <param name="pTradingNotice"> 交易通知</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTradingNotice(ThostFtdcTradingNoticeField pTradingNotice, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询转帐银行应答
    /// </summary>
    /// <param name="pTransferBank"> 转帐银行</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTransferBank(ThostFtdcTransferBankField pTransferBank, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询转帐信息应答
    /// </summary>
    /// <param name="pTransferInfo"> 转帐信息</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTransferInfo(KSTransferInfoResultField pTransferInfo, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 请求查询转帐流水应答
    /// </summary>
    /// <param name="pTransferSerial"> 转帐流水</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQryTransferSerial(ThostFtdcTransferSerialField pTransferSerial, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 合约交易状态通知
    /// </summary>
    /// <param name="pInstrumentStatus"> 合约状态</param>
    public delegate void RtnInstrumentStatus(ThostFtdcInstrumentStatusField pInstrumentStatus);

    /// <summary>
    /// 期货发起银行资金转期货应答
    /// </summary>
    /// <param name="pReqTransfer"> 转帐请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspFromBankToFutureByFuture(ThostFtdcReqTransferField pReqTransfer, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 期货发起期货资金转银行应答
    /// </summary>
    /// <param name="pReqTransfer"> 转帐请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspFromFutureToBankByFuture(ThostFtdcReqTransferField pReqTransfer, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 期货发起查询银行余额应答
    /// </summary>
    /// <param name="pReqQueryAccount"> 查询账户请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQueryBankAccountMoneyByFuture(ThostFtdcReqQueryAccountField pReqQueryAccount, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
    /// <summary>
    /// 期货发起银行资金转期货错误回报
    /// </summary>
    /// <param name="pReqTransfer"> 转帐请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnBankToFutureByFuture(ThostFtdcReqTransferField pReqTransfer, ThostFtdcRspInfoField pRspInfo);
    /// <summary>
    /// 期货发起期货资金转银行错误回报
    /// </summary>
    /// <param name="pReqTransfer"> 转帐请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnFutureToBankByFuture(ThostFtdcReqTransferField pReqTransfer, ThostFtdcRspInfoField pRspInfo);
    /// <summary>
    /// 期货发起查询银行余额错误回报
    /// </summary>
    /// <param name="pReqQueryAccount"> 查询账户请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnQueryBankBalanceByFuture(ThostFtdcReqQueryAccountField pReqQueryAccount, ThostFtdcRspInfoField pRspInfo);
    /// <summary>
    /// 系统运行时期货端手工发起冲正银行转期货错误回报
    /// </summary>
    /// <param name="pReqRepeal"> 冲正请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnRepealBankToFutureByFutureManual(ThostFtdcReqRepealField pReqRepeal, ThostFtdcRspInfoField pRspInfo);
    /// <summary>
    /// 系统运行时期货端手工发起冲正期货转银行错误回报
    /// </summary>
    /// <param name="pReqRepeal"> 冲正请求</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnRepealFutureToBankByFutureManual(ThostFtdcReqRepealField pReqRepeal, ThostFtdcRspInfoField pRspInfo);
    /// <summary>
    /// 银行发起银期开户通知
    /// </summary>
    /// <param name="pOpenAccount"> 银期开户信息</param>
    public delegate void RtnOpenAccountByBank(ThostFtdcOpenAccountField pOpenAccount);
    /// <summary>
    /// 银行发起银期销户通知
    /// </summary>
    /// <param name="pCancelAccount"> 银期销户信息</param>
    public delegate void RtnCancelAccountByBank(ThostFtdcCancelAccountField pCancelAccount);
    /// <summary>
    /// 银行发起变更银行账号通知
    /// </summary>
    /// <param name="pChangeAccount"> 变更银行账号信息</param>
    public delegate void RtnChangeAccountByBank(ThostFtdcChangeAccountField pChangeAccount);
    /// <summary>
    /// 银行发起银行资金转期货通知
    /// </summary>
    /// <param name="pRspTransfer"> 转帐响应</param>
    public delegate void RtnFromBankToFutureByBank(ThostFtdcRspTransferField pRspTransfer);
    /// <summary>
    /// 期货发起银行资金转期货通知
    /// </summary>
    /// <param name="pRspTransfer"> 转帐响应</param>
    public delegate void RtnFromBankToFutureByFuture(ThostFtdcRspTransferField pRspTransfer);
    /// <summary>
    /// 银行发起期货资金转银行通知
    /// </summary>
    /// <param name="pRspTransfer"> 转帐响应</param>
    public delegate void RtnFromFutureToBankByBank(ThostFtdcRspTransferField pRspTransfer);
    /// <summary>
    /// 期货发起期货资金转银行通知
    /// </summary>
    /// <param name="pRspTransfer"> 转帐响应</param>
    public delegate void RtnFromFutureToBankByFuture(ThostFtdcRspTransferField pRspTransfer);
    /// <summary>
    /// 期货发起查询银行余额通知
    /// </summary>
    /// <param name="pNotifyQueryAccount"> 查询账户通知</param>
    public delegate void RtnQueryBankBalanceByFuture(ThostFtdcNotifyQueryAccountField pNotifyQueryAccount);
    /// <summary>
    /// 银行发起冲正银行转期货通知
    /// </summary>
    /// <param name="pRspRepeal"> 冲正响应</param>
    public delegate void RtnRepealFromBankToFutureByBank(ThostFtdcRspRepealField pRspRepeal);
    /// <summary>
    /// 期货发起冲正银行转期货通知
    /// </summary>
    /// <param name="pRspRepeal"> 冲正响应</param>
    public delegate void RtnRepealFromBankToFutureByFuture(ThostFtdcRspRepealField pRspRepeal);
    /// <summary>
    /// 系统运行时期货端手工发起冲正银行转期货通知
    /// </summary>
    /// <param name="pRspRepeal"> 冲正响应</param>
    public delegate void RtnRepealFromBankToFutureByFutureManual(ThostFtdcRspRepealField pRspRepeal);
    /// <summary>
    /// 银行发起冲正期货转银行通知
    /// </summary>
    /// <param name="pRspRepeal"> 冲正响应</param>
    public delegate void RtnRepealFromFutureToBankByBank(ThostFtdcRspRepealField pRspRepeal);
    /// <summary>
    /// 期货发起冲正期货转银行通知
    /// </summary>
    /// <param name="pRspRepeal"> 冲正响应</param>
    public delegate void RtnRepealFromFutureToBankByFuture(ThostFtdcRspRepealField pRspRepeal);
    /// <summary>
    /// 系统运行时期货端手工发起冲正期货转银行通知
    /// </summary>
    /// <param name="pRspRepeal"> 冲正响应</param>
    public delegate void RtnRepealFromFutureToBankByFutureManual(ThostFtdcRspRepealField pRspRepeal);
}
