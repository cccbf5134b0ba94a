/*
 * Declares key strings on an EnvironmentBase subclass: PluginName is valued as its own name, and
 * the others carry a ClearanceStockReview prefix before their member name.
 */
namespace Weldalio.Plugins
{
    public class ClearanceStockReviewMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
        public const string Arrive = "ClearanceStockReview.Arrive";
        public const string Query = "ClearanceStockReview.Query";
        /// <summary>
        /// 登录交易查询历史数据提示语
        /// </summary>
        public const string LoginTradeTip = "ClearanceStockReview.LoginTradeTip";
    }
}
