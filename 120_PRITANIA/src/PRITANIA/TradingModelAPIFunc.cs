using System.Runtime.InteropServices;

namespace PRITANIA
{
    /// <summary>
    /// 报单录入请求响应
    /// </summary>
    /// <param name="pInputOrder"> 输入报单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspOrderInsert(ThostFtdcInputOrderField pInputOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 报单操作请求响应
    /// </summary>
    /// <param name="pInputOrderAction"> 输入报单操作</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspOrderAction(ThostFtdcInputOrderActionField pInputOrderAction, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 批量撤单请求响应
    /// </summary>
    /// <param name="pBulkCancelOrder"> 批量撤单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspBulkCancelOrder(ThostFtdcBulkCancelOrderField pBulkCancelOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 报单录入错误回报
    /// </summary>
    /// <param name="pInputOrder"> 输入报单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnOrderInsert(ThostFtdcInputOrderField pInputOrder, ThostFtdcRspInfoField pRspInfo);

    /// <summary>
    /// 报单操作错误回报
    /// </summary>
    /// <param name="pOrderAction"> 报单操作</param>
    /// <param name="pRspInfo"> 响应信息</param>
    public delegate void ErrRtnOrderAction(ThostFtdcOrderActionField pOrderAction, ThostFtdcRspInfoField pRspInfo);

    /// <summary>
    /// 报单通知
    /// </summary>
    /// <param name="pOrder"> 报单</param>
    public delegate void RtnOrder(ThostFtdcOrderField pOrder);

    /// <summary>
    /// 预埋单录入请求响应
    /// </summary>
    /// <param name="pParkedOrder"> 预埋单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspParkedOrderInsert(ThostFtdcParkedOrderField pParkedOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 预埋撤单录入请求响应
    /// </summary>
    /// <param name="pParkedOrderAction"> 预埋撤单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspParkedOrderAction(ThostFtdcParkedOrderActionField pParkedOrderAction, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 删除预埋单响应
    /// </summary>
    /// <param name="pRemoveParkedOrder"> 删除预埋单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspRemoveParkedOrder(ThostFtdcRemoveParkedOrderField pRemoveParkedOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 删除预埋撤单响应
    /// </summary>
    /// <param name="pRemoveParkedOrderAction"> 删除预埋撤单</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspRemoveParkedOrderAction(ThostFtdcRemoveParkedOrderActionField pRemoveParkedOrderAction, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 条件单录入应答
    /// </summary>
    /// <param name="pInitInsertConditionalOrder"> 条件单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspInitInsertConditionalOrder(TKSConditionalOrderOperResultField pInitInsertConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 条件单修改应答
    /// </summary>
    /// <param name="pModifyConditionalOrder"> 条件单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspModifyConditionalOrder(TKSConditionalOrderOperResultField pModifyConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 条件单暂停激活应答
    /// </summary>
    /// <param name="pPauseConditionalOrder"> 条件单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspPauseConditionalOrder(TKSConditionalOrderOperResultField pPauseConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 条件单删除应答
    /// </summary>
    /// <param name="pRemoveConditionalOrder"> 条件单应答结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspRemoveConditionalOrder(TKSConditionalOrderRspResultField pRemoveConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 条件单选择应答
    /// </summary>
    /// <param name="pSelectConditionalOrder"> 条件单应答结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspSelectConditionalOrder(TKSConditionalOrderRspResultField pSelectConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 条件单查询应答
    /// </summary>
    /// <param name="pQueryConditionalOrder"> 条件单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQueryConditionalOrder(TKSConditionalOrderOperResultField pQueryConditionalOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 止损止盈单录入应答
    /// </summary>
    /// <param name="pInsertProfitAndLossOrder"> 止损止盈单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspInsertProfitAndLossOrder(TKSProfitAndLossOrderOperResultField pInsertProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 止损止盈单修改应答
    /// </summary>
    /// <param name="pModifyProfitAndLossOrder"> 止损止盈单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspModifyProfitAndLossOrder(TKSProfitAndLossOrderOperResultField pModifyProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 止损止盈单删除应答
    /// </summary>
    /// <param name="pRemoveProfitAndLossOrder"> 止损止盈单删除</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspRemoveProfitAndLossOrder(TKSProfitAndLossOrderRemoveField pRemoveProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);

    /// <summary>
    /// 止损止盈单查询应答
    /// </summary>
    /// <param name="pQueryProfitAndLossOrder"> 止损止盈单操作结果</param>
    /// <param name="pRspInfo"> 响应信息</param>
    /// <param name="nRequestID"> 请求编号</param>
    /// <param name="bIsLast"> 是否为最后一条回复</param>
    public delegate void RspQueryProfitAndLossOrder(TKSProfitAndLossOrderOperResultField pQueryProfitAndLossOrder, ThostFtdcRspInfoField pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.U1)] bool bIsLast);
}
