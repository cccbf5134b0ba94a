namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 行情数据接收原生协议
    /// </summary>
    public sealed class DataSessionV3 : DataSession<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob>
    {
    }
}
