using System.Runtime.InteropServices;

// The managed records that the CTP/Kingstar callbacks and requests carry (copied from and to the
// native records with Marshal.PtrToStructure/StructureToPtr). No code of the project reads or sets
// a field, so each record is declared without fields.
namespace PRITANIA
{
    [StructLayout(LayoutKind.Sequential)]
    public struct KSTransferInfoResultField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSCOSAskSelectField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSCOSStatusField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSConditionalOrderOperResultField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSConditionalOrderRspResultField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSPLStatusField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSProfitAndLossOrderOperResultField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct TKSProfitAndLossOrderRemoveField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcAccountregisterField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcBrokerTradingAlgosField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcBrokerTradingParamsField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcBulkCancelOrderField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcCFMMCTradingAccountKeyField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcCancelAccountField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcChangeAccountField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcContractBankField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcDepthMarketDataField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcEWarrantOffsetField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcErrorConditionalOrderField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcExchangeField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInputOrderActionField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInputOrderField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInstrumentCommissionRateField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInstrumentField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInstrumentMarginRateField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInstrumentStatusField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInvestorField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInvestorPositionCombineDetailField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInvestorPositionDetailField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcInvestorPositionField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcNoticeField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcNotifyQueryAccountField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcOpenAccountField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcOrderActionField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcOrderField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcParkedOrderActionField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcParkedOrderField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcQueryMaxOrderVolumeField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRemoveParkedOrderActionField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRemoveParkedOrderField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcReqQueryAccountField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcReqRepealField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcReqTransferField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRspAuthenticateField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRspInfoField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRspRepealField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRspTransferField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcRspUserLoginField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcSettlementInfoConfirmField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcSettlementInfoField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcSpecificInstrumentField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTradeField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTradingAccountField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTradingAccountPasswordUpdateField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTradingCodeField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTradingNoticeField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTradingNoticeInfoField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTransferBankField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcTransferSerialField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcUserLogoutField { }

    [StructLayout(LayoutKind.Sequential)]
    public struct ThostFtdcUserPasswordUpdateField { }
}
