namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// 业务通道组名定义
    /// </summary>
    internal static class GroupDefine
    {
        /// <summary>
        /// 行情推送通道云服务名
        /// </summary>
        public static string JalsavanPush = "thspush";
    }
}
