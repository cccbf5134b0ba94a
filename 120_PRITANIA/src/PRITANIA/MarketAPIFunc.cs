namespace PRITANIA
{
    /// <summary>
    /// 当客户端与交易后台建立起通信连接时（还未登录前），该方法被调用。
    /// </summary>
    public delegate void FrontConnected();

    /// <summary>
    /// 当客户端与交易后台通信连接断开时，该方法被调用。当发生这个情况后，API客户端会自动重新连接，客户端不需做操作。
    /// </summary>
    /// <param name="nReason"> 错误原因</param>
    public delegate void FrontDisconnected(int nReason);

    /// <summary>
    /// 心跳超时警告。当长时间未收到报文时，该方法被调用。
    /// </summary>
    /// <param name="nTimeLapse"> 距离上次接收报文的时间</param>
    public delegate void HeartBeatWarning(int nTimeLapse);
}
