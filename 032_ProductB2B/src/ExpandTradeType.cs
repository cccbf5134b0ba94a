namespace Product.B2B
{
    /// <summary>
    /// 买卖设置窗口选择的类型
    /// </summary>
    public enum ExpandTradeType
    {
        /// <summary>
        /// Windows offered by the buy/sell settings window.
        /// </summary>
        Trade,//交易
        SmartTrade,
        Neptune

    }
}
