namespace Product.B2B
{
    /// <summary>
    /// 证券持有信息结构体
    /// </summary>
    public struct StockHoldData
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        private string strStockCode;

        /// <summary>
        /// 证券名称
        /// </summary>
        private string strStockName;

        /// <summary>
        /// 持股数
        /// </summary>
        private string strStockBalance;

        /// <summary>
        /// 可卖数
        /// </summary>
        private string strAvailableBalance;

        /// <summary>
        /// 冻结数量
        /// </summary>
        private string strFrozenNumber;

        /// <summary>
        /// 当前库存
        /// </summary>
        private string strActualAmount;

        /// <summary>
        /// 成本价
        /// </summary>
        private string strCostPrice;

        /// <summary>
        /// 现价
        /// </summary>
        private string strMarketPrice;

        /// <summary>
        /// 市值
        /// </summary>
        private string strMarketValue;

        /// <summary>
        /// 盈亏
        /// </summary>
        private string strProfitLoss;

        /// <summary>
        /// 盈亏比例
        /// </summary>
        private string strProfitLossRatio;

        /// <summary>
        /// 币种
        /// </summary>
        private string strCurrencyUnit;

        /// <summary>
        /// 信息设置
        /// </summary>
        private string strInterfaceSettings;

        /// <summary>
        /// 市场代码
        /// </summary>
        private string strMarketPlace;

        /// <summary>
        /// 股东代码
        /// </summary>
        private string strShareholderAccount;

        /// <summary>
        /// 申赎数
        /// </summary>
        private string strRedeemNumber;

        /// <summary>
        /// 前景色
        /// </summary>
        private string strFColor;

        /// <summary>
        /// 背景色
        /// </summary>
        private string strBColor;
    }
}
