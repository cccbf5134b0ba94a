namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 交易协议工厂， 内部是交易主席IPC通讯节点 ，可以给K线图下发页面切换通知，记录交易终端显示的股票信息，登陆账户信息，股票数据心跳连接。
    /// </summary>
    public interface ITradeProtocolFactory : IWeldalioInterface
    {
        /// <summary>
        /// 页面切换数据
        /// </summary>
        INotifyPageChanged PageChange { get; }

        /// <summary>
        /// 交易终端账户信息数据
        /// </summary>
        INotifyLadingTrading LadingTrading { get; }

        /// <summary>
        /// 分时图历史数据
        /// </summary>
        ISendTrendDataRequestInterface ShowTrendDate { get; }

    }
}
