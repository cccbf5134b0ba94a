using System.Runtime.InteropServices;

namespace PRITANIA
{
    /// <summary>
    /// 错误应答
    /// </summary>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspError(ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 订阅行情应答
    /// </summary>
    /// <param name="pSpecificInstrument"> 指定的合约</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspSubMarketData(ThostFtdcSpecificInstrumentField pSpecificInstrument, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 取消订阅行情应答
    /// </summary>
    /// <param name="pSpecificInstrument"> 指定的合约</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspUnSubMarketData(ThostFtdcSpecificInstrumentField pSpecificInstrument, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 深度行情通知
    /// </summary>
    /// <param name="pDepthMarketData"> 深度行情</param>
    public delegate void RtnDepthMarketData(ThostFtdcDepthMarketDataField pDepthMarketData);

    #region 2008.07.09 战法API
    /// <summary>
    /// 条件单错误通知
    /// </summary>
    /// <param name="pErrorConditionalOrder"> 条件单错误</param>
    public delegate void RtnErrorConditionalOrder(ThostFtdcErrorConditionalOrderField pErrorConditionalOrder);

    /// <summary>
    /// 条件单通知（增加/修改/删除）
    /// </summary>
    /// <param name="pCOSAskSelect"> 条件单询问表</param>
    public delegate void RtnCOSAskSelect(TKSCOSAskSelectField pCOSAskSelect);

    /// <summary>
    /// 条件单状态通知
    /// </summary>
    /// <param name="pCOSStatus"> 条件单状态</param>
    public delegate void RtnCOSStatus(TKSCOSStatusField pCOSStatus);
    /// <summary>
    /// 止损单状态通知
    /// </summary>
    /// <param name="pPLStatus"> 止损单状态</param>
    public delegate void RtnPLStatus(TKSPLStatusField pPLStatus);
	#endregion
}
