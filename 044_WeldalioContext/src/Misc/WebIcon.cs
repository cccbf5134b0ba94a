namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Names of icon drawing resources.
    /// </summary>
    public static class WebIcon
    {
        /// <summary>
        /// 高端版默认图标
        /// </summary>
        public static readonly string DefaultBrowser = "DrawingGroup.DefaultBrowser";
        public static readonly string Xxjk = "DrawingGroup.Xxjk";
        /// <summary>
        /// 防非提示 (the editions' fraud-warning page).
        /// </summary>
        public static readonly string WebAlert = "DrawingGroup.WebAlert";
        /// <summary>
        /// 数据挖掘
        /// </summary>
        public static readonly string DataDig = "DrawingGroup.DataDig";
        /// <summary>
        /// 投资参考
        /// </summary>
        public static readonly string Tzcl = "DrawingGroup.Tzcl";
        /// <summary>
        /// 策略华彩
        /// </summary>
        public static readonly string Clhc = "DrawingGroup.Clhc";
        /// <summary>
        /// 投顾首页
        /// </summary>
        public static readonly string Home = "DrawingGroup.Home";
        /// <summary>
        /// 数据中心
        /// </summary>
        public static readonly string Sjzx= "DrawingGroup.Sjzx";
        /// <summary>
        /// 新股数据
        /// </summary>
        public static readonly string NewSecurityData = "DrawingGroup.NewSecurityData";
        /// <summary>
        /// 研报中心
        /// </summary>
        public static readonly string ResearchReportCenter = "DrawingGroup.ResearchReportCenter";
        /// <summary>
        /// 财经
        /// </summary>
        public static readonly string Thscj = "DrawingGroup.Thscj";
        /// <summary>
        /// 个股信息
        /// </summary>
        public static readonly string Gmxx = "DrawingGroup.Gmxx";
        /// <summary>
        /// 开心效率
        /// </summary>
        public static readonly string Kxxly = "DrawingGroup.Kxxly";
        /// <summary>
        /// 上海股票交易所
        /// </summary>
        public static readonly string ShangHaiStockExchange = "DrawingGroup.ShangHaiStockExchange";
        /// <summary>
        /// 深圳股票交易所
        /// </summary>
        public static readonly string ShenZhenStockExchange = "DrawingGroup.ShenzhenStockExchange";
        /// <summary>
        /// 添加新浏览器获取
        /// </summary>
        public static readonly string AddNewBrower = "DrawingGroup.AddNewBrower";
        /// <summary>
        /// 百度获取
        /// </summary>
        public static readonly string Baidu = "DrawingGroup.Baidu";
    }
}
